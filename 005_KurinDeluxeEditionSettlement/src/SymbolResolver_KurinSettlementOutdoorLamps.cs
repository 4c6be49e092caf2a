using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement;

/// <summary>
/// Lays standing lamps along the rect border. num is the lamps left in the current run, num2 the
/// cells left in the current gap, and num3 the index of the current edge cell.
/// </summary>
public class SymbolResolver_KurinSettlementOutdoorLamps : SymbolResolver
{
    private static readonly IntRange LineLengthRange = new IntRange(1, 1);

    private static readonly IntRange GapLengthRange = new IntRange(16, 16);

    public override void Resolve(ResolveParams rp)
    {
        var map = BaseGen.globalSettings.map;
        var num = 0;
        var num2 = 0;
        var num3 = -1;
        // With run 1 and gap 16 the threshold is (1 + 16) * 2 = 34 edge cells. A smaller border
        // gets a lamp on every usable cell and no gaps.
        if (rp.rect.EdgeCellsCount < (LineLengthRange.max + GapLengthRange.max) * 2)
        {
            num = rp.rect.EdgeCellsCount;
        }
        else if (Rand.Bool)
        {
            num = LineLengthRange.RandomInRange;
        }
        else
        {
            num2 = GapLengthRange.RandomInRange;
        }

        foreach (var edgeCell in rp.rect.EdgeCells)
        {
            num3++;
            // Gap cells count down on every edge cell, usable or not, so gaps keep a fixed length
            // along the border.
            if (num2 > 0)
            {
                num2--;
                if (num2 == 0)
                {
                    // A gap that would end on the second-to-last cell is stretched by one, so the
                    // final edge cell is skipped as well.
                    if (num3 == rp.rect.EdgeCellsCount - 2)
                    {
                        num2 = 1;
                    }
                    else
                    {
                        num = LineLengthRange.RandomInRange;
                    }
                }

                continue;
            }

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

            // The run counter only drops when a lamp is actually placed, so unusable cells do not
            // shorten a run. With these ranges the pattern is one lamp, then 16 skipped cells.
            if (num > 0)
            {
                num--;
                if (num == 0)
                {
                    num2 = GapLengthRange.RandomInRange;
                }
            }

            var thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp"));
            thing.SetFaction(rp.faction);
            GenSpawn.Spawn(thing, edgeCell, map);
        }
    }
}
