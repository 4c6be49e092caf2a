// Stand-in for the host game (RimWorld), not the real thing: incidents, threat points, drop pods, thing set makers.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld.Planet;
using Verse;

namespace RimWorld
{
    public partial class IncidentDef
    {
        public Type workerClass = typeof(IncidentWorker);
        private IncidentWorker workerInt;
        public IncidentWorker Worker => workerInt ??= MakeWorker();
        private IncidentWorker MakeWorker()
        {
            var w = (IncidentWorker)Activator.CreateInstance(workerClass);
            w.def = this;
            return w;
        }
    }

    public class IncidentParms { }

    public class IncidentWorker
    {
        public IncidentDef def;
        public bool CanFireNow(IncidentParms parms) => CanFireNowSub(parms);
        public bool TryExecute(IncidentParms parms) => TryExecuteWorker(parms);
        protected virtual bool CanFireNowSub(IncidentParms parms) => true;
        protected virtual bool TryExecuteWorker(IncidentParms parms) => false;
    }

    /// <summary>Where incidents happen: a map or the world; the player's wealth there sets the threat points.</summary>
    public interface IIncidentTarget
    {
        float PlayerWealthForStoryteller { get; }
    }

    public static class StorytellerUtility
    {
        public static float DefaultThreatPointsNow(IIncidentTarget target) => Math.Max(35f, target.PlayerWealthForStoryteller / 100f);
        public static float DefaultSiteThreatPointsNow() => DefaultThreatPointsNow(Find.World);
    }

    /// <summary>Stacks of its defs, drawn at random, up to a total market value drawn from the range, without going over it.</summary>
    public class ThingSetMaker_MarketValue : ThingSetMaker
    {
        public List<ThingDef> thingDefs = new List<ThingDef>();
        protected override void Generate(ThingSetMakerParams parms, List<Thing> outThings)
        {
            var left = parms.totalMarketValueRange?.RandomInRange ?? 0f;
            while (thingDefs.Where(d => d.GetStatValueAbstract(StatDefOf.MarketValue) <= left).TryRandomElement(out var def))
            {
                var value = def.GetStatValueAbstract(StatDefOf.MarketValue);
                var thing = ThingMaker.MakeThing(def);
                thing.stackCount = Math.Min(def.stackLimit, (int)(left / value));
                left -= thing.stackCount * value;
                outThings.Add(thing);
            }
        }
    }

    /// <summary>What a drop pod holds.</summary>
    public class ActiveDropPodInfo : IThingHolder
    {
        public ThingOwner innerContainer;
        public ActiveDropPodInfo() { innerContainer = new ThingOwner<Thing>(this); }
        public IThingHolder ParentHolder => null;
        public ThingOwner GetDirectlyHeldThings() => innerContainer;
        public void GetChildHolders(List<IThingHolder> outChildren) { }
    }

    public static class DropPodUtility
    {
        /// <summary>The pod lands at the cell and opens: what it holds is put down around the cell.</summary>
        public static void MakeDropPodAt(IntVec3 c, Map map, ActiveDropPodInfo info)
        {
            foreach (var thing in info.innerContainer.ToList()) info.innerContainer.TryDrop(thing, c, map, ThingPlaceMode.Near, out _);
        }

        public static void DropThingsNear(IntVec3 dropCenter, Map map, IEnumerable<Thing> things)
        {
            var info = new ActiveDropPodInfo();
            foreach (var t in things) info.innerContainer.TryAdd(t);
            MakeDropPodAt(DropCellFinder.TryFindDropSpotNear(dropCenter, map, out var cell, true, true) ? cell : dropCenter, map, info);
        }
    }

    public static class DropCellFinder
    {
        /// <summary>The nearest standable cell within 15 cells that holds no building or pawn (the maps have no fog or roofs).</summary>
        public static bool TryFindDropSpotNear(IntVec3 center, Map map, out IntVec3 result, bool allowFogged, bool canRoofPunch, bool allowIndoors = true)
        {
            foreach (var c in GenRadial.RadialCellsAround(center, 15f, true))
                if (c.InBounds(map) && c.Standable(map) && !c.GetThingList(map).Any(t => t is Building || t is Pawn)) { result = c; return true; }
            result = IntVec3.Invalid;
            return false;
        }
    }
}

namespace Verse
{
    using RimWorld;

    public static partial class CellFinder
    {
        /// <summary>A random standable cell within the radius of the root (the root itself when there is none).</summary>
        public static IntVec3 RandomClosewalkCellNear(IntVec3 root, Map map, int radius) =>
            GenRadial.RadialCellsAround(root, radius, true).Where(c => c.InBounds(map) && c.Standable(map)).TryRandomElement(out var cell) ? cell : root;
    }

    public partial class Map : IIncidentTarget
    {
        public bool Disposed;
        public float PlayerWealthForStoryteller => IsPlayerHome ? listerThings.AllThings.Where(t => t.Faction == Faction.OfPlayer || t.def.category == ThingCategory.Item).Sum(t => t.MarketValue * t.stackCount) : 0f;
    }

    public partial class MapPawns
    {
        public List<Pawn> AllHumanlikeSpawned => AllPawnsSpawned.Where(p => p.RaceProps.Humanlike).ToList();
    }

    public abstract partial class ThingOwner
    {
        /// <summary>Adds count of the thing (split off its stack when fewer); returns how many were added.</summary>
        public int TryAdd(Thing item, int count, bool canMergeWithExistingStacks = true)
        {
            var piece = count >= item.stackCount ? item : item.SplitOff(count);
            var n = piece.stackCount;
            return TryAdd(piece, canMergeWithExistingStacks) ? n : 0;
        }
    }

    public static partial class GenThing
    {
        public static float GetMarketValue(this IList<Thing> things) => things.Sum(t => t.MarketValue * t.stackCount);
        public static string ThingsLabel(this List<Thing> things, string prefix = "  - ") => string.Join("\n", things.Select(t => prefix + t.LabelCap));
    }

    public static partial class GenText
    {
        public static string ToStringMoney(this float f, string format = null) => "$" + f.ToString(format ?? "F0", System.Globalization.CultureInfo.InvariantCulture);
    }

    public partial class Pawn
    {
        public Ideo Ideo => ideo?.Ideo;
    }
}

namespace RimWorld
{
    public partial class Ideo
    {
        public List<MemeDef> memes = new List<MemeDef>();
        public bool HasMeme(MemeDef meme) => memes.Contains(meme);
    }

    public partial class Pawn_IdeoTracker
    {
        public float certainty = 1f;
        public void Reassure(float amount) => certainty = Math.Min(1f, certainty + amount);
    }
}

namespace RimWorld.Planet
{
    using RimWorld;

    public partial class World : IIncidentTarget
    {
        public float PlayerWealthForStoryteller => Find.Maps.Where(m => m.IsPlayerHome).Sum(m => m.PlayerWealthForStoryteller);
    }
}
