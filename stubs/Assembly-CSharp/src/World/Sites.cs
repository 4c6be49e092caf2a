// Stand-in for the host game (RimWorld.Planet), not the real thing: world object comps, sites and their parts, finding tiles, caravans arriving.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld.QuestGen;
using UnityEngine;
using Verse;
using Verse.Grammar;

namespace RimWorld.Planet
{
    public class WorldObjectCompProperties
    {
        public Type compClass = typeof(WorldObjectComp);
        public virtual IEnumerable<string> ConfigErrors(WorldObjectDef parentDef) { yield break; }
    }

    public class WorldObjectComp
    {
        public WorldObject parent;
        public WorldObjectCompProperties props;
        public virtual void Initialize(WorldObjectCompProperties props) { this.props = props; }
        public virtual void CompTick() { }
        public virtual void PostExposeData() { }
    }

    /// <summary>Once started, removes its world object when the time runs out, unless the object's map is open.</summary>
    public class TimeoutComp : WorldObjectComp
    {
        private int timeoutEndTick = -1;
        public bool Active => timeoutEndTick != -1;
        public int TicksLeft => Active ? Math.Max(0, timeoutEndTick - Find.TickManager.TicksGame) : 0;
        public void StartTimeout(int ticks) => timeoutEndTick = Find.TickManager.TicksGame + ticks;
        public override void CompTick()
        {
            if (Active && TicksLeft == 0 && !(parent is MapParent { HasMap: true })) parent.Destroy();
        }
        public override void PostExposeData() => Scribe_Values.Look(ref timeoutEndTick, "timeoutEndTick", -1);
    }

    /// <summary>A world object's comps, made from its def's comps.</summary>
    public partial class WorldObject
    {
        private List<WorldObjectComp> comps = new List<WorldObjectComp>();
        public virtual bool ShowRelatedQuests => true;
        public virtual Texture2D ExpandingIcon => null;
        public virtual Material Material => null;

        public void InitializeComps()
        {
            comps = new List<WorldObjectComp>();
            foreach (var props in def.comps)
            {
                var comp = (WorldObjectComp)Activator.CreateInstance(props.compClass);
                comp.parent = this;
                comps.Add(comp);
                comp.Initialize(props);
            }
        }

        public T GetComponent<T>() where T : WorldObjectComp => comps.OfType<T>().FirstOrDefault();
    }

    public partial class Settlement
    {
        public override void PostRemove()
        {
            base.PostRemove();
            Faction?.CheckDefeated();
        }
    }

    public class SitePartParams : IExposable
    {
        public float threatPoints;
        public void ExposeData() => Scribe_Values.Look(ref threatPoints, "threatPoints");
    }

    public class SitePart : IExposable
    {
        public Site site;
        public SitePartDef def;
        public SitePartParams parms;
        public SitePart() { }
        public SitePart(Site site, SitePartDef def, SitePartParams parms) { this.site = site; this.def = def; this.parms = parms; }
        public void ExposeData()
        {
            Scribe_Defs.Look(ref def, "def");
            Scribe_Deep.Look(ref parms, "parms");
        }
    }

    public partial class Site
    {
        public List<SitePart> parts = new List<SitePart>();
        public void AddPart(SitePart part) => parts.Add(part);
        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Collections.Look(ref parts, "parts", LookMode.Deep);
            if (Scribe.mode == LoadSaveMode.LoadingVars) foreach (var p in parts ??= new List<SitePart>()) p.site = this;
        }
    }

    public partial class WorldGrid
    {
    }

    public enum TileFinderMode { Random, Near, Furthest }

    public static class TileFinder
    {
        /// <summary>A free tile minDist to maxDist tiles from nearThisTile, or from a player settlement when none is given.</summary>
        public static bool TryFindNewSiteTile(out int tile, int minDist = 7, int maxDist = 27, bool allowCaravans = false, TileFinderMode tileFinderMode = TileFinderMode.Near, int nearThisTile = -1, bool exitOnFirstTileFound = false)
        {
            tile = -1;
            var root = nearThisTile;
            if (root < 0 && !Find.WorldObjects.Settlements.Where(s => s.Faction == Faction.OfPlayer).Select(s => s.Tile).TryRandomElement(out root)) return false;
            var grid = Find.WorldGrid;
            // The only check is that no world object stands on the tile. allowCaravans and
            // exitOnFirstTileFound are ignored, while the game uses them when picking the root and
            // also skips impassable tiles.
            var candidates = grid.TilesWithin(root, minDist, maxDist).Where(t => !Find.WorldObjects.AnyWorldObjectAt(t)).ToList();
            if (candidates.Count == 0) return false;
            tile = tileFinderMode == TileFinderMode.Random ? candidates.RandomElement()
                : tileFinderMode == TileFinderMode.Near ? candidates.MinBy(t => grid.TraversalDistanceBetween(root, t))
                : candidates.MaxBy(t => grid.TraversalDistanceBetween(root, t));
            return true;
        }

        /// <summary>A random tile free for a settlement.</summary>
        public static int RandomStartingTile()
        {
            for (var i = 0; i < 1000; i++)
            {
                var tile = Rand.Range(0, Find.WorldGrid.TilesCount);
                if (IsValidTileForNewSettlement(tile)) return tile;
            }
            return -1;
        }

        /// <summary>
        /// The game also rejects impassable tiles, biomes that cannot hold a base, and tiles next
        /// to settlements.
        /// </summary>
        public static bool IsValidTileForNewSettlement(int tile) =>
            Find.WorldGrid.InBounds(tile) && !Find.WorldObjects.AnyWorldObjectAt(tile);
    }

    public static class SettlementNameGenerator
    {
        /// <summary>
        /// The rule pack is ignored, so the name is the faction's name and the ID, not a
        /// grammar-made name as in the game.
        /// </summary>
        public static string GenerateSettlementName(Settlement settlement, RulePackDef rulePack = null) => $"{settlement.Faction?.Name} {settlement.ID}";
    }

    /// <summary>Draws the world objects' expanded icons: nothing to draw here.</summary>
    public static class ExpandableWorldObjectsUtility
    {
        public static void ExpandableWorldObjectsUpdate() { }
    }

    public static class WorldMaterials
    {
        public const int WorldObjectRenderQueue = 3550;
    }

    public partial class Caravan : WorldObject
    {
        public bool IsPlayerControlled => Faction == Faction.OfPlayer;
    }

    public abstract class CaravanArrivalAction : IExposable
    {
        public abstract string Label { get; }
        public abstract string ReportString { get; }
        public virtual FloatMenuAcceptanceReport StillValid(Caravan caravan, int destinationTile) => true;
        public abstract void Arrived(Caravan caravan);
        public virtual void ExposeData() { }
    }

    public static class CaravanArrivalActionUtility
    {
        /// <summary>An option to send the caravan there; it arrives at once (no world travel).</summary>
        public static IEnumerable<FloatMenuOption> GetFloatMenuOptions(Func<FloatMenuAcceptanceReport> acceptanceReportGetter, Func<CaravanArrivalAction> arrivalActionGetter, string label, Caravan caravan, int pathDestination, WorldObject revalidateWorldClickTarget)
        {
            if (!acceptanceReportGetter()) yield break;
            yield return new FloatMenuOption(label, () =>
            {
                caravan.Tile = pathDestination;
                arrivalActionGetter().Arrived(caravan);
            });
        }
    }

}

namespace RimWorld
{
    using RimWorld.Planet;

    public partial class WorldObjectDef
    {
        public List<WorldObjectCompProperties> comps = new List<WorldObjectCompProperties>();
        public override IEnumerable<string> ConfigErrors()
        {
            foreach (var c in comps)
                foreach (var e in c.ConfigErrors(this)) yield return e;
        }
    }

    public partial class SitePartDef
    {
        public Type workerClass = typeof(SitePartWorker);
        private SitePartWorker workerInt;
        public SitePartWorker Worker => workerInt ??= (SitePartWorker)Activator.CreateInstance(workerClass);
    }

    public class SitePartWorker
    {
        public virtual SitePartParams GenerateDefaultParams(float myThreatPoints, int tile, Faction faction) => new SitePartParams { threatPoints = myThreatPoints };

        /// <summary>The part's description goes into the quest's description.</summary>
        public virtual void Notify_GeneratedByQuestGen(SitePart part, Slate slate, List<Rule> outExtraDescriptionRules, Dictionary<string, string> outExtraDescriptionConstants)
        {
            outExtraDescriptionRules.Add(new Rule_String("sitePart_" + part.def.defName, part.def.description));
        }
    }

    public partial class FactionDef
    {
        public string pawnsPlural;
        public float settlementGenerationWeight;
        public bool permanentEnemyToEveryoneExceptPlayer;
        public string settlementTexturePath;
        public string factionIconPath;
        public Texture2D FactionIcon => ContentFinder<Texture2D>.Get(factionIconPath);
    }

    public partial class Faction
    {
        public Color color = Color.white;
        public Color Color => color;
    }

    public struct FloatMenuAcceptanceReport
    {
        private bool acceptedInt;
        public bool Accepted => acceptedInt;
        public static implicit operator FloatMenuAcceptanceReport(bool value) => new FloatMenuAcceptanceReport { acceptedInt = value };
        public static implicit operator bool(FloatMenuAcceptanceReport rep) => rep.acceptedInt;
    }
}

namespace Verse
{
    using RimWorld.Planet;

    public partial struct NamedArgument
    {
        public static implicit operator NamedArgument(WorldObject o) => new NamedArgument(o, null);
    }

    public static partial class MaterialPool
    {
        /// <summary>
        /// renderQueue is dropped here, while the game's pool applies it to the material.
        /// </summary>
        public static Material MatFrom(string texPath, Shader shader, Color color, int renderQueue) => MatFrom(texPath, shader, color);
    }
}
