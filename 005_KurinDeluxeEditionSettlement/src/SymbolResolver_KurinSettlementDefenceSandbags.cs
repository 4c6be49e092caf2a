/*
 * Rings the border of rp.rect with cloth sandbags owned by rp.faction. It walks EdgeCells in order
 * and alternates runs of 8 to 12 placed sandbags with gaps of 1 or 2 cells. A gap uses up cells
 * whether or not they could hold a sandbag. A run shortens only on cells that pass the standable,
 * roof, concrete, affordance and wipe checks. A coin flip decides whether the walk opens with a
 * run or a gap.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement;

public class SymbolResolver_KurinSettlementDefenceSandbags : SymbolResolver
{
    /// <summary>
    /// Both bounds are inclusive, and runs and gaps are counted in edge cells.
    /// </summary>
    private static readonly IntRange LineLengthRange = new IntRange(8, 12);

    private static readonly IntRange GapLengthRange = new IntRange(1, 2);

    public override void Resolve(ResolveParams rp)
    {
        var map = BaseGen.globalSettings.map;
        var lineLeft = 0;
        var gapLeft = 0;
        var edgeIndex = -1;
        // The threshold is (12 + 2) * 2 = 28 edge cells. Below that, lineLeft covers the whole
        // border, so every usable edge cell gets a sandbag and no gap ever opens.
        if (rp.rect.EdgeCellsCount < (LineLengthRange.max + GapLengthRange.max) * 2)
        {
            lineLeft = rp.rect.EdgeCellsCount;
        }
        else if (Rand.Bool)
        {
            lineLeft = LineLengthRange.RandomInRange;
        }
        else
        {
            gapLeft = GapLengthRange.RandomInRange;
        }

        foreach (var edgeCell in rp.rect.EdgeCells)
        {
            edgeIndex++;
            // Gap cells are used up here, before any terrain test is made.
            if (gapLeft > 0)
            {
                gapLeft--;
                if (gapLeft == 0)
                {
                    // A gap that ends on the second-to-last cell is stretched by one, so the last
                    // edge cell gets no sandbag.
                    if (edgeIndex == rp.rect.EdgeCellsCount - 2)
                    {
                        gapLeft = 1;
                    }
                    else
                    {
                        lineLeft = LineLengthRange.RandomInRange;
                    }
                }
            }
            else if (GenGrid.Standable(edgeCell, map) && !edgeCell.Roofed(map) && edgeCell.GetTerrain(map).defName != "Concrete" && GenGrid.SupportsStructureType(edgeCell, map, ThingDefOf.Sandbags.terrainAffordanceNeeded))
            {
                // Cells where the sandbag would wipe a building or an item are skipped and do not
                // shorten the run.
                if (GenSpawn.WouldWipeAnythingWith(edgeCell, Rot4.North, ThingDefOf.Sandbags, map, (Thing x) => (x.def.category == ThingCategory.Building || x.def.category == ThingCategory.Item)))
                {
                    continue;
                }

                if (lineLeft > 0)
                {
                    lineLeft--;
                    if (lineLeft == 0)
                    {
                        gapLeft = GapLengthRange.RandomInRange;
                    }
                }

                // Every branch below makes the same cloth sandbag, so a cell that gets this far
                // always receives one; the rolls only draw from Rand.
                if (Rand.Chance(0.5f))
                {
                    var thing = ThingMaker.MakeThing(ThingDefOf.Sandbags, ThingDefOf.Cloth);
                    thing.SetFaction(rp.faction);
                    GenSpawn.Spawn(thing, edgeCell, map);
                }
                else
                {
                    if (Rand.Chance(0.9f))
                    {
                        var thing = ThingMaker.MakeThing(ThingDefOf.Sandbags, ThingDefOf.Cloth);
                        thing.SetFaction(rp.faction);
                        GenSpawn.Spawn(thing, edgeCell, map);
                    }
                    else
                    {
                        var thing = ThingMaker.MakeThing(ThingDefOf.Sandbags, ThingDefOf.Cloth);
                        thing.SetFaction(rp.faction);
                        GenSpawn.Spawn(thing, edgeCell, map);
                    }
                }
            }
        }
    }
}
