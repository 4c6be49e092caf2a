/*
 * Puts faction-owned standing lamps on the border of rp.rect using the same run-and-gap walk as
 * the sandbag resolver. Here each run is exactly one lamp and each gap exactly 16 cells, so after
 * each lamp the next 16 edge cells are passed over and the next usable cell gets a lamp. Borders
 * shorter than 34 edge cells, (1 + 16) * 2, get a lamp on every usable cell. Unlike the sandbags,
 * there is no concrete test.
 */
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement;

/// <summary>
/// Lays standing lamps along the rect border. lineLeft is the lamps left in the current run,
/// gapLeft the cells left in the current gap, and edgeIndex the index of the current edge cell.
/// </summary>
public class SymbolResolver_KurinSettlementOutdoorLamps : SymbolResolver
{
    private static readonly IntRange LineLengthRange = new IntRange(1, 1);

    private static readonly IntRange GapLengthRange = new IntRange(16, 16);

    public override void Resolve(ResolveParams rp)
    {
        var map = BaseGen.globalSettings.map;
        var lineLeft = 0;
        var gapLeft = 0;
        var edgeIndex = -1;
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
            if (gapLeft > 0)
            {
                gapLeft--;
                if (gapLeft == 0)
                {
                    // As with the sandbags, a gap that ends on the second-to-last cell also
                    // swallows the last cell.
                    if (edgeIndex == rp.rect.EdgeCellsCount - 2)
                    {
                        gapLeft = 1;
                    }
                    else
                    {
                        lineLeft = LineLengthRange.RandomInRange;
                    }
                }

                continue;
            }

            // Unusable cells are skipped without shortening lineLeft, so the lamp moves on to the
            // next usable cell instead of being dropped.
            if (!GenGrid.Standable(edgeCell, map) || edgeCell.Roofed(map) ||
                !GenGrid.SupportsStructureType(edgeCell, map, ThingDef.Named("StandingLamp").terrainAffordanceNeeded))
            {
                continue;
            }

            if (GenSpawn.WouldWipeAnythingWith(edgeCell, Rot4.North, ThingDef.Named("StandingLamp"), map,
                    (Thing x) => x.def.category == ThingCategory.Building || x.def.category == ThingCategory.Item))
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

            // The def is looked up by name again for each lamp placed.
            var thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp"));
            thing.SetFaction(rp.faction);
            GenSpawn.Spawn(thing, edgeCell, map);
        }
    }
}
