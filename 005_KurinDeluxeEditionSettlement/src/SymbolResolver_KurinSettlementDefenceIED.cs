/*
 * Lines the rect's perimeter with high-explosive IED traps owned by rp.faction, alternating runs
 * of traps with skipped gaps. Two counters drive the walk: lineSpot counts traps still to place in
 * the current run and gapSpot counts cells still to skip; while gapSpot is positive the cell is
 * skipped, otherwise the cell is checked and may get a trap. With LineLengthRange fixed at 1, each
 * run on a large rect is a single trap.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement
{
    public class SymbolResolver_KurinSettlementDefenceIED : SymbolResolver
    {
        public override void Resolve(ResolveParams rp)
        {
            Map map = BaseGen.globalSettings.map;
            int lineSpot = 0;
            int gapSpot = 0;
            int edgeIndex = -1;

            // (1 + 6) * 2 = 14: a shorter perimeter, such as the 12 edge cells of a 4x4 rect, gets
            // one run spanning every eligible cell. A longer one flips a coin to start with a
            // one-trap run or with a 4 to 6 cell gap.
            if (rp.rect.EdgeCellsCount < (LineLengthRange.max + GapLengthRange.max) * 2)
            {
                lineSpot = rp.rect.EdgeCellsCount;
            }
            else if (Rand.Bool)
            {
                lineSpot = LineLengthRange.RandomInRange;
            }
            else
            {
                gapSpot = GapLengthRange.RandomInRange;
            }
            foreach (IntVec3 edgeCell in rp.rect.EdgeCells)
            {
                // edgeIndex starts at -1 so that it holds the zero-based index of the current edge
                // cell once it has been incremented.
                edgeIndex++;
                if (gapSpot > 0)
                {
                    gapSpot--;
                    if (gapSpot == 0)
                    {
                        // A gap that ends on the second-to-last cell is stretched by one, so the
                        // last edge cell is skipped as well.
                        if (edgeIndex == rp.rect.EdgeCellsCount - 2)
                        {
                            gapSpot = 1;
                        }
                        else
                        {
                            lineSpot = LineLengthRange.RandomInRange;
                        }
                    }
                }
                else if (edgeCell.Standable(map) && !edgeCell.Roofed(map) && edgeCell.GetTerrain(map).defName != "Concrete" && edgeCell.SupportsStructureType(map, ThingDefOf.Sandbags.terrainAffordanceNeeded) && !GenSpawn.WouldWipeAnythingWith(edgeCell, Rot4.North, ThingDefOf.Sandbags, map, (Thing x) => x.def.category == ThingCategory.Building || x.def.category == ThingCategory.Item))
                {
                    if (lineSpot > 0)
                    {
                        lineSpot--;
                        if (lineSpot == 0)
                        {
                            gapSpot = GapLengthRange.RandomInRange;
                        }
                    }
                    Thing thing = ThingMaker.MakeThing(ThingDef.Named("TrapIED_HighExplosive"));
                    thing.SetFaction(rp.faction);
                    GenSpawn.Spawn(thing, edgeCell, map);
                }
            }
        }

        private static readonly IntRange LineLengthRange = new IntRange(1, 1);

        private static readonly IntRange GapLengthRange = new IntRange(4, 6);
    }
}
