// Stand-in for the host game (RimWorld.BaseGen), not the real thing: the settlement, edge thing and clear symbols' plain resolvers and the parameters they read.
using System.Linq;
using Verse;

namespace RimWorld.BaseGen
{
    public partial struct ResolveParams
    {
        public int? edgeDefenseWidth;
        public int? edgeDefenseTurretsCount;
        public int? edgeDefenseMortarsCount;
        public float? settlementPawnGroupPoints;
        public ThingDef singleThingDef;
        public bool? edgeThingAvoidOtherEdgeThings;
        public bool? clearFillageOnly;
        public bool? clearRoof;
    }

    public partial class GlobalSettings
    {
        public int minBuildings;
        public int minBarracks;
        public int minThroneRooms;
        public int minLandingPads;
    }

    /// <summary>A faction's settlement on the rect: mini turrets and mortars within the edge defence width of its edge, its defenders (worth the pawn group points, or a default when none are given) and its stockpile.</summary>
    public class SymbolResolver_Settlement : SymbolResolver
    {
        private static readonly FloatRange DefaultPawnsPoints = new FloatRange(400f, 800f);

        public override void Resolve(ResolveParams rp)
        {
            var map = BaseGen.globalSettings.map;
            var pawns = rp;
            pawns.pawnGroupMakerParams = new PawnGroupMakerParms { tile = map.Tile, faction = rp.faction, points = rp.settlementPawnGroupPoints ?? DefaultPawnsPoints.RandomInRange, inhabitants = true, seed = rp.settlementPawnGroupSeed };
            BaseGen.symbolStack.Push("pawnGroup", pawns);
            var stockpile = rp;
            stockpile.thingSetMakerDef = rp.thingSetMakerDef ?? ThingSetMakerDefOf.MapGen_DefaultStockpile;
            BaseGen.symbolStack.Push("stockpile", stockpile);
            var inner = rp.rect.ContractedBy(rp.edgeDefenseWidth ?? 0);
            var cells = rp.rect.Cells.Where(c => !inner.Contains(c) && c.Standable(map) && !c.GetThingList(map).Any(t => t.def.category == ThingCategory.Building)).InRandomOrder();
            var defs = Enumerable.Repeat(ThingDef.Named("Turret_MiniTurret"), rp.edgeDefenseTurretsCount ?? 0).Concat(Enumerable.Repeat(ThingDef.Named("Turret_Mortar"), rp.edgeDefenseMortarsCount ?? 0));
            foreach (var (def, cell) in defs.Zip(cells, (d, c) => (d, c)))
            {
                var thing = ThingMaker.MakeThing(def);
                thing.SetFaction(rp.faction);
                GenSpawn.Spawn(thing, cell, map);
            }
        }
    }

    /// <summary>One thing of the single thing def, of the faction, on a random standable edge cell of the rect free of buildings (with edgeThingAvoidOtherEdgeThings, with none beside it either).</summary>
    public class SymbolResolver_EdgeThing : SymbolResolver
    {
        public override void Resolve(ResolveParams rp)
        {
            var map = BaseGen.globalSettings.map;
            bool Building(IntVec3 c) => c.InBounds(map) && c.GetThingList(map).Any(t => t.def.category == ThingCategory.Building);
            if (!rp.rect.EdgeCells.Where(c => c.Standable(map) && !Building(c) && (rp.edgeThingAvoidOtherEdgeThings != true || !GenAdj.CardinalDirections.Any(d => Building(c + d)))).TryRandomElement(out var cell)) return;
            var thing = ThingMaker.MakeThing(rp.singleThingDef);
            thing.SetFaction(rp.faction);
            GenSpawn.Spawn(thing, cell, map);
        }
    }

    /// <summary>Destroys the rect's destroyable things (with clearFillageOnly only those filling their cell) and, with clearRoof, takes its roof off.</summary>
    public class SymbolResolver_Clear : SymbolResolver
    {
        public override void Resolve(ResolveParams rp)
        {
            var map = BaseGen.globalSettings.map;
            foreach (var c in rp.rect.Cells.Where(c => c.InBounds(map)))
            {
                foreach (var t in c.GetThingList(map).ToList())
                    if (t.def.destroyable && (rp.clearFillageOnly != true || t.def.IsEdifice())) t.Destroy();
                if (rp.clearRoof == true) map.roofGrid.SetRoof(c, null);
            }
        }
    }
}

namespace RimWorld
{
    using Verse;

    [DefOf]
    public static class ThingSetMakerDefOf
    {
        public static ThingSetMakerDef MapGen_DefaultStockpile;
    }

    public static partial class ThingDefOf
    {
        public static ThingDef WoodLog;
    }

    public partial class Faction
    {
        public static Faction OfEmpire => Find.FactionManager.FirstFactionOfDef(DefDatabase<FactionDef>.GetNamedSilentFail("Empire"));
    }
}
