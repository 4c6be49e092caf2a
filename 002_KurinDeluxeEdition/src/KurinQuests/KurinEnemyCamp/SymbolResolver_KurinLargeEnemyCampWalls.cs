/*
 * Runs the same run-and-gap perimeter walk as the sandbag resolver, but places faction-owned
 * wooden walls in runs of 12-16 cells with 1-2 cell gaps. Placement tests still use the sandbag
 * def's terrain affordance and footprint. Any building or item already on a cell blocks it.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinEnemyCamp;

public class SymbolResolver_KurinLargeEnemyCampWalls : SymbolResolver
{
    private static readonly IntRange LineLengthRange = new IntRange(12, 16);
    private static readonly IntRange GapLengthRange = new IntRange(1, 2);

    public override void Resolve(ResolveParams rp)
    {
        Map map = BaseGen.globalSettings.map;
        int lineLength = 0;
        int gapLength = 0;
        int cellIndex = -1;
        // Rects with fewer than (16 + 2) * 2 = 36 edge cells get a solid wall ring; a 10x10 rect
        // has exactly 36 and so gets the broken pattern.
        if (rp.rect.EdgeCellsCount < (LineLengthRange.max + GapLengthRange.max) * 2)
        {
            lineLength = rp.rect.EdgeCellsCount;
        }
        else if (Rand.Bool)
        {
            lineLength = LineLengthRange.RandomInRange;
        }
        else
        {
            gapLength = GapLengthRange.RandomInRange;
        }

        foreach (IntVec3 edgeCell in rp.rect.EdgeCells)
        {
            cellIndex++;
            if (gapLength > 0)
            {
                gapLength--;
                if (gapLength == 0)
                {
                    // A gap ending on the second-to-last cell is stretched by one, so the last
                    // edge cell does not start a new run by itself.
                    if (cellIndex == rp.rect.EdgeCellsCount - 2)
                    {
                        gapLength = 1;
                    }
                    else
                    {
                        lineLength = LineLengthRange.RandomInRange;
                    }
                }
            }
            else if (edgeCell.Standable(map) && !edgeCell.Roofed(map) && edgeCell.SupportsStructureType(map, ThingDefOf.Sandbags.terrainAffordanceNeeded) && !GenSpawn.WouldWipeAnythingWith(edgeCell, Rot4.North, ThingDefOf.Sandbags, map, (Thing x) => x.def.category == ThingCategory.Building || x.def.category == ThingCategory.Item))
            {
                // Only walls actually placed shorten the run.
                if (lineLength > 0)
                {
                    lineLength--;
                    if (lineLength == 0)
                    {
                        gapLength = GapLengthRange.RandomInRange;
                    }
                }

                Thing thing = ThingMaker.MakeThing(ThingDefOf.Wall, ThingDefOf.WoodLog);
                thing.SetFaction(rp.faction);
                GenSpawn.Spawn(thing, edgeCell, map);
            }
        }
    }
}
