// Stand-in for the host game (RimWorld.BaseGen), not the real thing: plain resolvers for the host's symbols, each doing what its name says on rp.rect.
using System.Linq;
using Verse;

namespace RimWorld.BaseGen
{
    /// <summary>For symbols whose effect nothing reads (outdoor lighting, firefoam poppers, ...).</summary>
    public class SymbolResolver_Nothing : SymbolResolver
    {
        public override void Resolve(ResolveParams rp) { }
    }

    public class SymbolResolver_Floor : SymbolResolver
    {
        public override void Resolve(ResolveParams rp)
        {
            var floor = rp.floorDef ?? BaseGenUtility.RandomBasicFloorDef(rp.faction);
            foreach (var c in rp.rect.Cells.Where(c => c.InBounds(BaseGen.globalSettings.map))) BaseGen.globalSettings.map.terrainGrid.SetTerrain(c, floor);
        }
    }

    public class SymbolResolver_EdgeFloor : SymbolResolver
    {
        public override void Resolve(ResolveParams rp)
        {
            var floor = rp.floorDef ?? BaseGenUtility.RandomBasicFloorDef(rp.faction);
            foreach (var c in rp.rect.EdgeCells.Where(c => c.InBounds(BaseGen.globalSettings.map))) BaseGen.globalSettings.map.terrainGrid.SetTerrain(c, floor);
        }
    }

    public class SymbolResolver_Roof : SymbolResolver
    {
        public override void Resolve(ResolveParams rp)
        {
            foreach (var c in rp.rect.Cells.Where(c => c.InBounds(BaseGen.globalSettings.map))) BaseGen.globalSettings.map.roofGrid.SetRoof(c, RoofDefOf.RoofConstructed);
        }
    }

    /// <summary>Spawns a thing of the faction on each edge cell in the map that holds no edifice yet.</summary>
    public abstract class SymbolResolver_EdgeBuilding : SymbolResolver
    {
        protected abstract Thing MakeThing(ResolveParams rp);

        public override void Resolve(ResolveParams rp)
        {
            var map = BaseGen.globalSettings.map;
            foreach (var c in rp.rect.EdgeCells)
            {
                if (!c.InBounds(map) || c.GetThingList(map).Any(t => t.def.IsEdifice())) continue;
                var thing = MakeThing(rp);
                thing.SetFaction(rp.faction);
                GenSpawn.Spawn(thing, c, map);
            }
        }
    }

    public class SymbolResolver_EdgeWalls : SymbolResolver_EdgeBuilding
    {
        protected override Thing MakeThing(ResolveParams rp) => ThingMaker.MakeThing(rp.wallThingDef ?? ThingDefOf.Wall, rp.wallStuff);
    }

    public class SymbolResolver_EdgeSandbags : SymbolResolver_EdgeBuilding
    {
        protected override Thing MakeThing(ResolveParams rp) => ThingMaker.MakeThing(ThingDefOf.Sandbags, ThingDefOf.Cloth);
    }

    /// <summary>Generates the group's pawns and spawns each on a standable cell of the rect that the extra predicate accepts, under the given lord.</summary>
    public class SymbolResolver_PawnGroup : SymbolResolver
    {
        public override void Resolve(ResolveParams rp)
        {
            var map = BaseGen.globalSettings.map;
            var parms = rp.pawnGroupMakerParams;
            parms.groupKind = rp.pawnGroupKindDef ?? PawnGroupKindDefOf.Settlement;
            foreach (var pawn in PawnGroupMakerUtility.GeneratePawns(parms))
                foreach (var c in rp.rect.Cells.InRandomOrder())
                    if (c.InBounds(map) && c.Standable(map) && (rp.singlePawnSpawnCellExtraPredicate == null || rp.singlePawnSpawnCellExtraPredicate(c)))
                    {
                        GenSpawn.Spawn(pawn, c, map);
                        rp.singlePawnLord?.AddPawn(pawn);
                        break;
                    }
        }
    }

    /// <summary>Lays the things of the thing set maker (worth the stockpile's market value) on free cells of the rect.</summary>
    public class SymbolResolver_Stockpile : SymbolResolver
    {
        public override void Resolve(ResolveParams rp)
        {
            var map = BaseGen.globalSettings.map;
            var parms = new ThingSetMakerParams();
            if (rp.stockpileMarketValue.HasValue) parms.totalMarketValueRange = new FloatRange(rp.stockpileMarketValue.Value, rp.stockpileMarketValue.Value);
            var free = rp.rect.Cells.Where(c => c.InBounds(map) && c.Standable(map) && !c.GetThingList(map).Any(t => t.def.category == ThingCategory.Item || t.def.category == ThingCategory.Building)).InRandomOrder().ToList();
            foreach (var (thing, cell) in rp.thingSetMakerDef.root.Generate(parms).Zip(free, (t, c) => (t, c))) GenSpawn.Spawn(thing, cell, map);
        }
    }

    /// <summary>Fills every refuelable building of the rect.</summary>
    public class SymbolResolver_Refuel : SymbolResolver
    {
        public override void Resolve(ResolveParams rp)
        {
            var map = BaseGen.globalSettings.map;
            foreach (var comp in rp.rect.Cells.Where(c => c.InBounds(map)).SelectMany(c => c.GetThingList(map)).Distinct().Select(t => t.TryGetComp<CompRefuelable>()).Where(c => c != null))
                comp.Refuel(comp.Props.fuelCapacity);
        }
    }

    /// <summary>Charges every battery of the rect to full.</summary>
    public class SymbolResolver_ChargeBatteries : SymbolResolver
    {
        public override void Resolve(ResolveParams rp)
        {
            var map = BaseGen.globalSettings.map;
            foreach (var comp in rp.rect.Cells.Where(c => c.InBounds(map)).SelectMany(c => c.GetThingList(map)).Distinct().Select(t => t.TryGetComp<CompPowerBattery>()).Where(c => c != null))
                comp.SetStoredEnergyPct(1f);
        }
    }
}
