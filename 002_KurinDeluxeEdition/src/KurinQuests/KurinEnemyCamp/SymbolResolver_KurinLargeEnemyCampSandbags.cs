/*
 * Lines a rectangle's perimeter with faction-owned cloth sandbags, placed in runs separated by
 * short gaps. A single pass walks rp.rect.EdgeCells. gapLength counts down cells to skip, and
 * lineLength counts down the pieces placed. When a run ends, a new gap of 1-2 cells is drawn; when
 * a gap ends, a new run of 8-12 is drawn.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinEnemyCamp;

public class SymbolResolver_KurinLargeEnemyCampSandbags : SymbolResolver
{
    private static readonly IntRange LineLengthRange = new IntRange(8, 12);
    private static readonly IntRange GapLengthRange = new IntRange(1, 2);

    public override void Resolve(ResolveParams rp)
    {
        Map map = BaseGen.globalSettings.map;
        int lineLength = 0;
        int gapLength = 0;
        int cellIndex = -1;
        // Perimeters under (12 + 2) * 2 = 28 cells get one unbroken ring: a 7x7 rect has 24 edge
        // cells, so lineLength 24 never runs out before the loop ends. Larger perimeters start
        // with either a run or a gap at random.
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
                    // A gap ending on the second-to-last cell is stretched by one, so the final
                    // cell stays empty instead of starting a run there.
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
                // Cells that fail the placement checks are skipped without shortening the run, so
                // lineLength counts only sandbags actually placed.
                if (lineLength > 0)
                {
                    lineLength--;
                    if (lineLength == 0)
                    {
                        gapLength = GapLengthRange.RandomInRange;
                    }
                }

                if (Rand.Chance(0.5f))
                {
                    Thing thing = ThingMaker.MakeThing(ThingDefOf.Sandbags, ThingDefOf.Cloth);
                    thing.SetFaction(rp.faction);
                    GenSpawn.Spawn(thing, edgeCell, map);
                    continue;
                }

                if (Rand.Chance(0.9f))
                {
                    Thing thing = ThingMaker.MakeThing(ThingDefOf.Sandbags, ThingDefOf.Cloth);
                    thing.SetFaction(rp.faction);
                    GenSpawn.Spawn(thing, edgeCell, map);
                    continue;
                }
                Thing sandbag = ThingMaker.MakeThing(ThingDefOf.Sandbags, ThingDefOf.Cloth);
                sandbag.SetFaction(rp.faction);
                GenSpawn.Spawn(sandbag, edgeCell, map);
            }
        }
    }
}
