using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement;

/// <summary>
/// Lays sandbag lines along the rect border in runs of 8 to 12 cells, separated by gaps of 1 or 2
/// cells. It uses the same counter scheme as the outdoor lamps resolver.
/// </summary>
public class SymbolResolver_KurinSettlementDefenceSandbags : SymbolResolver
{
    private static readonly IntRange LineLengthRange = new IntRange(8, 12);

    private static readonly IntRange GapLengthRange = new IntRange(1, 2);

    public override void Resolve(ResolveParams rp)
    {
        var map = BaseGen.globalSettings.map;
        var num = 0;
        var num2 = 0;
        var num3 = -1;
        // The threshold is (12 + 2) * 2 = 28 edge cells. Below that, num covers the whole border,
        // so every usable edge cell gets a sandbag and no gap ever opens.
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
            // Gap cells count down on every edge cell, whether or not a sandbag could go there.
            if (num2 > 0)
            {
                num2--;
                if (num2 == 0)
                {
                    // A gap ending on the second-to-last edge cell is stretched by one, so the
                    // last cell stays empty.
                    if (num3 == rp.rect.EdgeCellsCount - 2)
                    {
                        num2 = 1;
                    }
                    else
                    {
                        num = LineLengthRange.RandomInRange;
                    }
                }
            }
            else if (GenGrid.Standable(edgeCell, map) && !edgeCell.Roofed(map) && edgeCell.GetTerrain(map).defName != "Concrete" && GenGrid.SupportsStructureType(edgeCell, map, ThingDefOf.Sandbags.terrainAffordanceNeeded))
            {
                // Cells where a sandbag would remove an existing building or item are skipped.
                // Such cells do not use up the current run.
                if (GenSpawn.WouldWipeAnythingWith(edgeCell, Rot4.North, ThingDefOf.Sandbags, map, (Thing x) => (x.def.category == ThingCategory.Building || x.def.category == ThingCategory.Item)))
                {
                    continue;
                }

                // Only placed sandbags shorten the run. When the run reaches zero, a new gap of 1
                // to 2 cells starts.
                if (num > 0)
                {
                    num--;
                    if (num == 0)
                    {
                        num2 = GapLengthRange.RandomInRange;
                    }
                }

                if (Rand.Chance(0.5f))
                {
                    // Every sandbag is made from cloth and owned by rp.faction.
                    var thing = ThingMaker.MakeThing(ThingDefOf.Sandbags, ThingDefOf.Cloth);
                    thing.SetFaction(rp.faction);
                    GenSpawn.Spawn(thing, edgeCell, map);
                }
                else
                {
                    if (Rand.Chance(0.9f))
                    {
                        var thing2 = ThingMaker.MakeThing(ThingDefOf.Sandbags, ThingDefOf.Cloth);
                        thing2.SetFaction(rp.faction);
                        GenSpawn.Spawn(thing2, edgeCell, map);
                    }
                    else
                    {
                        var thing3 = ThingMaker.MakeThing(ThingDefOf.Sandbags, ThingDefOf.Cloth);
                        thing3.SetFaction(rp.faction);
                        GenSpawn.Spawn(thing3, edgeCell, map);
                    }
                }
            }
        }
    }
}
