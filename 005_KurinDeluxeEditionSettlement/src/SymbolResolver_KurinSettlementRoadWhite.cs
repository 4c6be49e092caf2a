/*
 * Floors the cells of rp.rect and tints each newly floored cell with the white structure colour.
 * Each cell passes two checks in Resolve before the floor is set: a random skip roll and an
 * optional terrain-support test. TryColorFloor then applies the colour.
 */
using RimWorld;
using RimWorld.BaseGen;
using UnityEngine;
using Verse;
using KurinDeluxeEdition;

namespace KurinDeluxeEditionSettlement
{
    public class SymbolResolver_KurinSettlementRoadWhite : SymbolResolver
    {
        public override void Resolve(ResolveParams rp)
        {
            Map map = BaseGen.globalSettings.map;
            TerrainGrid terrainGrid = map.terrainGrid;
            TerrainDef floorDef = rp.floorDef ?? BaseGenUtility.RandomBasicFloorDef(rp.faction);
            bool? floorOnlyIfTerrainSupports = rp.floorOnlyIfTerrainSupports;
            bool? allowBridgeOnAnyImpassableTerrain = rp.allowBridgeOnAnyImpassableTerrain;
            foreach (IntVec3 c in rp.rect)
            {
                float? chanceToSkipFloor = rp.chanceToSkipFloor;
                // Rand.Chance is only rolled when a skip chance is given. A value of 0.5 leaves
                // about half the cells untouched.
                if (!chanceToSkipFloor.HasValue || !Rand.Chance(chanceToSkipFloor.Value))
                {
                    // The bridge clause matters only when floorOnlyIfTerrainSupports is true. In
                    // that case it lets the floor go onto impassable terrain even where
                    // CanBuildOnTerrain rejects it.
                    if (!floorOnlyIfTerrainSupports.GetValueOrDefault() || GenConstruct.CanBuildOnTerrain(floorDef, c, map, Rot4.North) || (allowBridgeOnAnyImpassableTerrain.GetValueOrDefault() && c.GetTerrain(map).passability == Traversability.Impassable))
                    {
                        terrainGrid.SetTerrain(c, floorDef);

                        TryColorFloor(c, KurinDefOf.Structure_White);
                    }
                }
            }
        }

        private void TryColorFloor(IntVec3 c, ColorDef colorDef)
        {
            // The map comes from BaseGen.globalSettings rather than a parameter, so this call
            // relies on that map being set for the current generation pass.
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
