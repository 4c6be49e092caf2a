/*
 * Lays a floor on the cells of rp.rect and tints each floored cell with the black structure
 * colour, following the skip-chance and terrain-support options in the resolve parameters. Resolve
 * picks the floor and filters each cell. TryColorFloor then paints the cell it just floored,
 * reading the map from BaseGen's shared global settings.
 */
using RimWorld;
using RimWorld.BaseGen;
using UnityEngine;
using Verse;
using KurinDeluxeEdition;

namespace KurinDeluxeEditionSettlement
{
    public class SymbolResolver_KurinSettlementRoadBlack : SymbolResolver
    {
        public override void Resolve(ResolveParams rp)
        {
            Map map = BaseGen.globalSettings.map;
            TerrainGrid terrainGrid = map.terrainGrid;
            // A null rp.floorDef falls back to a random basic floor chosen for rp.faction.
            TerrainDef floorDef = rp.floorDef ?? BaseGenUtility.RandomBasicFloorDef(rp.faction);
            bool? floorOnlyIfTerrainSupports = rp.floorOnlyIfTerrainSupports;
            bool? allowBridgeOnAnyImpassableTerrain = rp.allowBridgeOnAnyImpassableTerrain;
            foreach (IntVec3 c in rp.rect)
            {
                float? chanceToSkipFloor = rp.chanceToSkipFloor;
                // A null skip chance skips no cell here. A chance of 0.25 leaves roughly a quarter
                // of cells unfloored, rolled separately for each cell.
                if (!chanceToSkipFloor.HasValue || !Rand.Chance(chanceToSkipFloor.Value))
                {
                    // With the support flag unset or false, every cell that was not skipped is
                    // floored. When it is true, a cell qualifies only if the floor can be built
                    // there, or if bridging is allowed and the existing terrain is impassable.
                    if (!floorOnlyIfTerrainSupports.GetValueOrDefault() || GenConstruct.CanBuildOnTerrain(floorDef, c, map, Rot4.North) || (allowBridgeOnAnyImpassableTerrain.GetValueOrDefault() && c.GetTerrain(map).passability == Traversability.Impassable))
                    {
                        terrainGrid.SetTerrain(c, floorDef);

                        TryColorFloor(c, KurinDefOf.Structure_Black);
                    }
                }
            }
        }

        private void TryColorFloor(IntVec3 c, ColorDef colorDef)
        {
            Map map = BaseGen.globalSettings.map;
            if (!map.terrainGrid.TerrainAt(c).isPaintable)
            {
                return;
            }
            if (map.terrainGrid.ColorAt(c) == colorDef)
            {
                return;
            }
            map.terrainGrid.SetTerrainColor(c, colorDef);
        }
    }
}
