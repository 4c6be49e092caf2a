// Stand-in for the host game (Verse/RimWorld), not the real thing: what a settlement's upkeep reads and calls — the home area,
// the buildings of other factions, prison cells, coolers, forbidding, meals' nutrition, the player's wealth, static motes,
// the orbital power beam, ships leaving in a skyfaller and the assault lord.
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse.AI.Group;

namespace Verse
{
    public abstract partial class Area
    {
        public readonly AreaManager areaManager;
        private readonly bool[] cells;
        public Area(AreaManager areaManager) { this.areaManager = areaManager; cells = new bool[areaManager.map.cellIndices.NumGridCells]; }
        public bool this[IntVec3 c] { get => cells[areaManager.map.cellIndices.CellToIndex(c)]; set => cells[areaManager.map.cellIndices.CellToIndex(c)] = value; }
    }

    public partial class Area_Home : Area { public Area_Home(AreaManager areaManager) : base(areaManager) { } }

    public partial class AreaManager
    {
        public readonly Map map;
        private Area_Home home;
        public AreaManager(Map map) { this.map = map; }
        public Area_Home Home => home ??= new Area_Home(this);
    }

    /// <summary>The buildings on a map not the player's.</summary>
    public partial class ListerBuildings
    {
        private readonly Map map;
        public ListerBuildings(Map map) { this.map = map; }
        public System.Collections.Generic.List<Building> allBuildingsNonColonist => map.listerThings.AllThings.OfType<Building>().Where(b => b.Faction != Faction.OfPlayer).ToList();
    }

    public partial class Map
    {
        private AreaManager areaManagerInt;
        private ListerBuildings listerBuildingsInt;
        public AreaManager areaManager => areaManagerInt ??= new AreaManager(this);
        public ListerBuildings listerBuildings => listerBuildingsInt ??= new ListerBuildings(this);
    }

    public partial class Game
    {
        public Map AnyPlayerHomeMap => maps.FirstOrDefault(m => m.IsPlayerHome);
    }

    public partial class Pawn
    {
        public bool DeadOrDowned => Dead || Downed;
    }

    public partial class Room
    {
        /// <summary>A room with a bed for prisoners in it.</summary>
        public bool IsPrisonCell => map.listerThings.AllThings.OfType<Building_Bed>().Any(b => b.ForPrisoners && b.GetRoom() == this);
    }

    public partial class IngestibleProperties
    {
        public ThingDef parent;
        public float CachedNutrition => parent.GetStatValueAbstract(StatDefOf.Nutrition);
    }

    public static partial class ForbidUtility
    {
        public static void SetForbidden(this Thing t, bool value, bool warnOnFail = true)
        {
            var comp = t.TryGetComp<CompForbiddable>();
            if (comp != null) comp.Forbidden = value;
        }
    }

    public static partial class MoteMaker
    {
        /// <summary>Makes the mote at the place and scale, and puts it on that cell.</summary>
        public static Mote MakeStaticMote(Vector3 loc, Map map, ThingDef moteDef, float scale = 1f, bool makeOffscreen = false)
        {
            var mote = (Mote)ThingMaker.MakeThing(moteDef);
            mote.exactPosition = loc;
            mote.Scale = scale;
            return (Mote)GenSpawn.Spawn(mote, loc.ToIntVec3(), map);
        }
    }
}

namespace RimWorld
{
    using Verse;

    public partial class Building_Cooler : Building { }

    public static partial class PawnUtility
    {
        public static bool IsPrisonerInPrisonCell(this Pawn pawn) => pawn.IsPrisoner && pawn.Spawned && (pawn.GetRoom()?.IsPrisonCell ?? false);
    }

    public static class WealthUtility
    {
        /// <summary>The wealth of the player's home maps.</summary>
        public static float PlayerWealth => Find.Maps.Sum(m => m.PlayerWealthForStoryteller);
    }

    /// <summary>The orbital power beam: for its duration it burns the things within its radius, then goes.</summary>
    public partial class PowerBeam
    {
        public const float Radius = 3f;

        public override void Tick()
        {
            if (startTick >= 0)
                foreach (var t in GenRadial.RadialDistinctThingsAround(Position, Map, Radius, true).Where(t => t != this && t.def.category != ThingCategory.Mote).ToList())
                    t.TakeDamage(new DamageInfo(DamageDefOf.Flame, 1f));
            base.Tick();
        }
    }

    /// <summary>A ship leaving: when its time is up it goes off the map with what it holds.</summary>
    public partial class FlyShipLeaving : Skyfaller
    {
        public override void Tick()
        {
            if (--ticksToImpact > 0) return;
            innerContainer.ClearAndDestroyContents();
            Destroy();
        }
    }

    public partial class LordJob_AssaultColony : LordJob
    {
        public LordJob_AssaultColony(Faction assaulterFaction, bool canKidnap = true, bool canTimeoutOrFlee = true, bool sappers = false, bool useAvoidGridSmart = false, bool canSteal = true, bool breachers = false, bool canPickUpOpportunisticWeapons = false) { }

        public override StateGraph CreateGraph()
        {
            var graph = new StateGraph();
            graph.AddToil(new LordToil_AssaultColony());
            return graph;
        }
    }

    public static partial class ThingDefOf
    {
        public static ThingDef MealFine;
    }
}
