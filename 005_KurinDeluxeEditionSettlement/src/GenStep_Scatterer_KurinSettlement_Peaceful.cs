/*
 * Lays out a large walled, road-gridded settlement for a non-player faction while a map is
 * generated: CanScatterAt accepts or rejects a candidate centre cell, and ScatterAt builds the
 * whole site around the chosen centre c. ScatterAt derives dozens of CellRects as fixed offsets
 * from c, makes a copy of one base ResolveParams for each, and pushes named BaseGen symbols for
 * floors, roofs, walls, roads, rooms, stockpiles, defences and pawn groups onto
 * BaseGen.symbolStack. Before anything on that stack runs, it also edits the map directly: it
 * clears things and roofs, dries soft ground, removes geysers and floor layers, roofs two rect
 * outlines and lays power conduits along many rect outlines through TrySpawnPowerConduit.
 * BaseGen.Generate is called last, so every pushed symbol resolves after all of those direct
 * edits, in reverse push order. BaseGen.globalSettings.map and the static tmpThingsToDestroy list
 * are the state these steps share.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.BaseGen;
using UnityEngine;
using Verse;
using Verse.AI.Group;
using KurinDeluxeEdition;

namespace KurinDeluxeEditionSettlement
{
    /// <summary>
    /// The GenStep_Scatterer base chooses which cells to try and calls ScatterAt for each accepted
    /// one; this subclass only supplies the cell test and the build for one site.
    /// </summary>
    public class GenStep_Scatterer_KurinSettlement_Peaceful : GenStep_Scatterer
    {
        /// <summary>
        /// Point budget for worker pawn groups, drawn once per group with RandomInRange. It is read
        /// by the second Kurin_Laboratores group and by both Peaceful-kind groups.
        /// </summary>
        public static readonly FloatRange WorkerPawnsPoints = new FloatRange(200f, 280f);
        /// <summary>
        /// Smaller worker budget, 100 to 130 points, read by the first and third Kurin_Laboratores
        /// groups.
        /// </summary>
        public static readonly FloatRange WorkerPawnsPointsLow = new FloatRange(100f, 130f);
        /// <summary>
        /// Budget for the first two combatant Settlement groups; each draws its own value, so
        /// together they fall between 2700 and 3800 points.
        /// </summary>
        public static readonly FloatRange CombatantPawnsPoints = new FloatRange(1350f, 1900f);
        /// <summary>
        /// Budget for the third combatant group, the one whose lord defends around the site centre.
        /// </summary>
        public static readonly FloatRange CombatantPawnsPointsLow = new FloatRange(250f, 550f);
        /// <summary>
        /// Only the two ends of this range are read, and it is never sampled. The 91 is the side of
        /// the square that CanScatterAt requires to fit on the map and the width of the site rect;
        /// the 109 is the site rect's height.
        /// </summary>
        private static readonly IntRange SettlementSizeRange = new IntRange(91, 109);
        /// <summary>
        /// Scratch buffer for the cell-clearing loop in ScatterAt. Because it is static, every
        /// instance shares it, so it has to be cleared before each cell is filled into it.
        /// </summary>
        private static List<Thing> tmpThingsToDestroy = new List<Thing>();

        /// <summary>
        /// Fixed value that RimWorld mixes into this step's random seed. Changing it changes which
        /// layouts and rolls are produced for the same world.
        /// </summary>
        public override int SeedPart => 1806208471;

        /// <summary>
        /// Accepts c only if every check passes: the base scatterer test, a standable cell, no
        /// roof, a path to the map edge that may pass doors, and a 91×91 square centred on c that
        /// lies fully inside the map.
        /// </summary>
        protected override bool CanScatterAt(IntVec3 c, Map map)
        {
            if (!base.CanScatterAt(c, map))
            {
                return false;
            }
            if (!c.Standable(map))
            {
                return false;
            }
            if (c.Roofed(map))
            {
                return false;
            }
            // Rejects centres enclosed by impassable terrain. The pawn spawn predicates later in
            // ScatterAt also require that cells reach the map edge.
            if (!map.reachability.CanReachMapEdge(c, TraverseParms.For(TraverseMode.PassDoors)))
            {
                return false;
            }
            // With min = 91, min / 2 = 45, so the square runs from c.x-45 to c.x+45. On a 250-wide
            // map this accepts only c.x from 45 to 204, and the same limits apply to c.z.
            int min = SettlementSizeRange.min;
            CellRect rect = new CellRect(c.x - min / 2, c.z - min / 2, min, min);
            if (!rect.FullyContainedWithin(new CellRect(0, 0, map.Size.x, map.Size.z)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds one settlement centred on c. It first computes every layout rect, then pushes
        /// symbols in a set order, creates the lords, clears and prepares the ground directly, lays
        /// conduits, and finally runs BaseGen.Generate. The other parameters are accepted but not
        /// read here.
        /// </summary>
        protected override void ScatterAt(IntVec3 c, Map map, GenStepParams parms, int stackCount = 1)
        {
            // The site rect is 91 wide and 109 tall, so it starts at c.x-45 and c.z-54 and spans
            // c.x-45..c.x+45 and c.z-54..c.z+54. It is taller than the 91×91 square that
            // CanScatterAt checked.
            int smallsize = SettlementSizeRange.min;
            int largesize = SettlementSizeRange.max;
            CellRect rect = new CellRect(c.x - smallsize / 2, c.z - largesize / 2, smallsize, largesize);
            // Every rect below is CellRect(minX, minZ, width, height), offset from c. For example,
            // storage1 spans c.x-10..c.x+10 and c.z-9..c.z+9, so it is centred on c, and barrack1
            // (c.x-5..c.x+5, c.z-3..c.z+3) sits inside it.
            CellRect barrack1 = new CellRect(c.x - 5, c.z - 3, 11, 7);
            CellRect storage1 = new CellRect(c.x - 10, c.z - 9, 21, 19);
            // The four storageinner strips line the inside of storage1, one cell in from its
            // outline: a 4-wide column at each side (c.x+6..+9 and c.x-9..-6) and a 5-tall row at
            // the top and bottom (c.z+4..+8 and c.z-8..-4). The columns and rows overlap at the
            // corners.
            CellRect storageinner1 = new CellRect(c.x + 6, c.z - 8, 4, 17);
            CellRect storageinner2 = new CellRect(c.x - 9, c.z - 8, 4, 17);
            CellRect storageinner3 = new CellRect(c.x - 9, c.z + 4, 19, 5);
            CellRect storageinner4 = new CellRect(c.x - 9, c.z - 8, 19, 5);
            CellRect barrack2 = new CellRect(c.x - 24, c.z + 12, 11, 13);
            CellRect barrack3 = new CellRect(c.x - 34, c.z + 12, 11, 13);
            CellRect policestation = new CellRect(c.x - 10, c.z - 24, 21, 13);
            // The five policestationinner strips together cover every interior row of
            // policestation (c.z-23..c.z-13) across c.x-9..c.x+9. Rows 16..13 and 23..20 are wide
            // bands, and single rows fill 17, 18 and 19.
            CellRect policestationinner1 = new CellRect(c.x - 9, c.z - 16, 19, 4);
            CellRect policestationinner2 = new CellRect(c.x - 9, c.z - 23, 19, 4);
            CellRect policestationinner3 = new CellRect(c.x - 9, c.z - 19, 19, 1);
            CellRect policestationinner4 = new CellRect(c.x - 9, c.z - 17, 19, 1);
            CellRect policestationinner5 = new CellRect(c.x - 9, c.z - 18, 19, 1);
            CellRect hospital = new CellRect(c.x - 10, c.z + 12, 21, 13);
            CellRect hospitaljail = new CellRect(c.x + 14, c.z + 12, 21, 13);
            CellRect powerplant = new CellRect(c.x - 24, c.z + 33, 11, 7);
            CellRect recreation = new CellRect(c.x - 34, c.z + 27, 21, 13);
            CellRect lab = new CellRect(c.x - 34, c.z - 9, 21, 9);
            CellRect indoordefence = new CellRect(c.x - 34, c.z + 1, 21, 9);
            CellRect kitchen = new CellRect(c.x + 14, c.z - 9, 21, 9);
            // Each one-row strip is the middle row of a 21×9 block: kitchensto is row c.z-5 of
            // lab, kitchensto2 is row c.z+5 of indoordefence, and kitchensto3 is row c.z-5 of
            // kitchen.
            CellRect kitchensto = new CellRect(c.x - 34, c.z - 5, 21, 1);
            CellRect kitchensto2 = new CellRect(c.x - 34, c.z + 5, 21, 1);
            CellRect kitchensto3 = new CellRect(c.x + 14, c.z - 5, 21, 1);
            CellRect kitchenRoom = new CellRect(c.x - 20, c.z - 24, 7, 13);
            CellRect workshopmain = new CellRect(c.x - 34, c.z + -24, 14, 13);
            CellRect workshopsec = new CellRect(c.x - 34, c.z - 39, 21, 13);
            CellRect powerplaint = new CellRect(c.x - 34, c.z + 40, 21, 4);
            CellRect powerplanta = new CellRect(c.x - 34, c.z - 43, 21, 4);
            CellRect powerplantb = new CellRect(c.x + 14, c.z - 43, 21, 4);
            CellRect powerplantc = new CellRect(c.x + 14, c.z + 40, 21, 4);
            // Four 3-wide columns at c.x+14, +20, +26 and +32, plus the top row c.z+43, all inside
            // powerplantc. They only receive roofs later.
            CellRect powerplantc1 = new CellRect(c.x + 14, c.z + 40, 3, 4);
            CellRect powerplantc2 = new CellRect(c.x + 20, c.z + 40, 3, 4);
            CellRect powerplantc3 = new CellRect(c.x + 26, c.z + 40, 3, 4);
            CellRect powerplantc4 = new CellRect(c.x + 32, c.z + 40, 3, 4);
            CellRect powerplantc5 = new CellRect(c.x + 14, c.z + 43, 21, 1);
            CellRect extra1 = new CellRect(c.x + 14, c.z + 27, 21, 13);
            CellRect extra2 = new CellRect(c.x + 14, c.z + 1, 21, 9);
            CellRect bathroom = new CellRect(c.x + 14, c.z - 24, 21, 13);
            // The roadwalk strips cover every interior row of the bathroom rect (c.z-23..c.z-13)
            // across c.x+15..c.x+33. Read from top to bottom, the assigned colours run green,
            // white, black (two rows), green, white, green, black (two rows), white, green, a
            // pattern symmetric about row c.z-18.
            CellRect roadwalk = new CellRect(c.x + 15, c.z - 17, 19, 1);
            CellRect roadwalk1 = new CellRect(c.x + 15, c.z - 18, 19, 1);
            CellRect roadwalk7 = new CellRect(c.x + 15, c.z - 19, 19, 1);
            CellRect roadwalk6 = new CellRect(c.x + 15, c.z - 13, 19, 1);
            CellRect roadwalk5 = new CellRect(c.x + 15, c.z - 23, 19, 1);
            CellRect roadwalk4 = new CellRect(c.x + 15, c.z - 14, 19, 1);
            CellRect roadwalk3 = new CellRect(c.x + 15, c.z - 22, 19, 1);
            CellRect roadwalk2 = new CellRect(c.x + 15, c.z - 16, 19, 2);
            CellRect roadwalk8 = new CellRect(c.x + 15, c.z - 21, 19, 2);
            CellRect garage = new CellRect(c.x + 14, c.z - 39, 21, 13);
            CellRect garageextra = new CellRect(c.x - 10, c.z - 31, 21, 7);
            // 5×4 boxes at c.x-14..-10 and c.x+10..+14 that straddle the road columns at ±11..±13.
            // They sit at four heights next to the black road rows. They are used only for
            // plumbing and for conduit outlines, never pushed as rooms.
            CellRect powerlamp1 = new CellRect(c.x - 14, c.z + 9, 5, 4);
            CellRect powerlamp2 = new CellRect(c.x + 10, c.z + 9, 5, 4);
            CellRect powerlamp3 = new CellRect(c.x - 14, c.z - 12, 5, 4);
            CellRect powerlamp4 = new CellRect(c.x + 10, c.z - 12, 5, 4);
            CellRect powerlamp5 = new CellRect(c.x - 14, c.z - 27, 5, 4);
            CellRect powerlamp6 = new CellRect(c.x + 10, c.z - 27, 5, 4);
            CellRect powerlamp7 = new CellRect(c.x - 14, c.z + 24, 5, 4);
            CellRect powerlamp8 = new CellRect(c.x + 10, c.z + 24, 5, 4);
            // On each side of the centre, three one-cell road columns at offsets 11, 12 and 13 run
            // 91 cells from c.z-45 to c.z+45.
            CellRect greenroad1 = new CellRect(c.x - 13, c.z - 45, 1, 91);
            CellRect whiteroad1 = new CellRect(c.x - 12, c.z - 45, 1, 91);
            CellRect greenroad2 = new CellRect(c.x - 11, c.z - 45, 1, 91);
            CellRect greenroad3 = new CellRect(c.x + 13, c.z - 45, 1, 91);
            CellRect whiteroad2 = new CellRect(c.x + 12, c.z - 45, 1, 91);
            CellRect greenroad4 = new CellRect(c.x + 11, c.z - 45, 1, 91);
            // Three nested outlines centred on c: greenroad5 spans ±35 by ±44, whiteroad3 ±36 by
            // ±45, and greenroad6 ±38 by ±47. Each later receives a concrete edgeFloor.
            CellRect greenroad5 = new CellRect(c.x - 35, c.z - 44, 71, 89);
            CellRect whiteroad3 = new CellRect(c.x - 36, c.z - 45, 73, 91);
            CellRect greenroad6 = new CellRect(c.x - 38, c.z - 47, 77, 95);
            // Four horizontal black roads two rows high span c.x-34..c.x+34 at c.z+25, +10, -11
            // and -26. The two gate strips run along row c.z from the outer columns to the road
            // columns.
            CellRect blackroad1 = new CellRect(c.x - 34, c.z + 25, 69, 2);
            CellRect blackroad2 = new CellRect(c.x - 34, c.z + 10, 69, 2);
            CellRect blackroad3 = new CellRect(c.x - 34, c.z - 11, 69, 2);
            CellRect blackroad4 = new CellRect(c.x - 34, c.z - 26, 69, 2);
            CellRect blackroadgate1 = new CellRect(c.x - 34, c.z, 21, 1);
            CellRect blackroadgate2 = new CellRect(c.x + 14, c.z, 21, 1);
            // Blocks directly north and south of the centre: c.x-10..c.x+10 by c.z+27..c.z+43 and
            // c.z-43..c.z-27. Their centres become the defend points of the first two combatant
            // lords.
            CellRect defencewall1 = new CellRect(c.x - 10, c.z + 27, 21, 17);
            CellRect defencewall2 = new CellRect(c.x - 10, c.z - 43, 21, 17);
            // The sandbag ring (±37 by ±46) lies between whiteroad3 and greenroad6. The IED rects
            // reach ±49 by ±58 and ±53 by ±62, which is past the 91×109 site rect.
            CellRect defencesandbags = new CellRect(c.x - 37, c.z - 46, 75, 93);
            CellRect defenceIED = new CellRect(c.x - 49, c.z - 58, 99, 117);
            CellRect defenceIED1 = new CellRect(c.x - 53, c.z - 62, 107, 125);
            // Two 24-wide lamp strips at c.x+12..c.x+35 and c.x-35..c.x-12, each spanning
            // c.z-44..c.z+44.
            CellRect ldr1 = new CellRect(c.x + 12, c.z - 44, 24, 89);
            CellRect ldr2 = new CellRect(c.x - 35, c.z - 44, 24, 89);
            // Area east of the outer ring at c.x+39..c.x+53, c.z-35..c.z-31. It is floored only
            // when the vehicles mod check passes.
            CellRect drones = new CellRect(c.x + 39, c.z - 35, 15, 5);
            // Spans c.x-34..c.x+34 and c.z-39..c.z+39; every worker pawn group spawns within it
            // rather than within the full site rect.
            CellRect republicfact = new CellRect(c.x - 34, c.z - 39, 69, 79);
            // Uses the map's own faction unless it is missing or is the player, in which case a
            // random enemy faction is used. Every symbol, conduit and lord below takes this
            // faction.
            Faction livefaction = map.ParentFaction != null && map.ParentFaction != Faction.OfPlayer ? map.ParentFaction : Find.FactionManager.RandomEnemyFaction();

            rect.ClipInsideMap(map);
            BaseGen.globalSettings.map = map;
            // ResolveParams is a struct: it is built from default and its fields are then written
            // directly. Every later "x = resolveParams" is therefore an independent copy, and a
            // change to one copy never reaches another or a copy already pushed.
            ResolveParams resolveParams = default;
            resolveParams.rect = rect;
            resolveParams.faction = livefaction;
            resolveParams.settlementDontGeneratePawns = false;
            resolveParams.attackWhenPlayerBecameEnemy = true;
            // BaseGen resolves its symbol stack last-in, first-out, so this outdoor lighting,
            // pushed first, resolves after all the rooms, roads and pawns pushed below.
            BaseGen.symbolStack.Push("outdoorLighting", resolveParams);
            // Only factions at Industrial tech or above get poppers, and even then only with a 75%
            // chance. The count is RoundRandom(area / 400): for the full 91×109 rect, 9919 / 400 =
            // 24.8, giving 25 poppers about 80% of the time and 24 otherwise.
            int firefoamCount = (livefaction.def.techLevel >= TechLevel.Industrial) ? (Rand.Chance(0.75f) ? GenMath.RoundRandom(resolveParams.rect.Area / 400f) : 0) : 0;
            for (int i = 0; i < firefoamCount; i++)
            {
                ResolveParams resolveParameterFFP = resolveParams;
                resolveParameterFFP.faction = livefaction;
                BaseGen.symbolStack.Push("firefoamPopper", resolveParameterFFP);
            }
            // Pushed early, so it resolves late, after the walls and rooms above it on the stack
            // already exist.
            BaseGen.symbolStack.Push("ensureCanReachMapEdge", resolveParams);
            // The unpollute symbol is added only when Biotech is active. Rand.Range(1, 1) always
            // yields 1, so its rect is the site rect grown by one cell on each side, and edge
            // cells are unpolluted with a 0.5 chance.
            if (ModsConfig.IsActive("Ludeon.RimWorld.Biotech"))
            {
                ResolveParams resolveParams8 = resolveParams;
                resolveParams8.rect = resolveParams.rect.ExpandedBy(Rand.Range(1, 1));
                resolveParams8.edgeUnpolluteChance = 0.5f;
                BaseGen.symbolStack.Push("unpollute", resolveParams8);
            }
            // The rect named barrack1 receives the storage-inner resolver and storage1 receives
            // the storage resolver. resolveParams2 and resolveParams3 are reused later to roof and
            // conduit these same two outlines.
            ResolveParams resolveParams2 = resolveParams;
            resolveParams2.rect = barrack1;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementStorageInner", resolveParams2);
            ResolveParams resolveParams3 = resolveParams;
            resolveParams3.rect = storage1;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementStorage", resolveParams3);
            // Each inner strip gets a paved-tile floor and a roof. Because the stack is LIFO, the
            // roof pushed second resolves before the floor.
            ResolveParams resolveParamsStorageinner1 = resolveParams;
            resolveParamsStorageinner1.rect = storageinner1;
            resolveParamsStorageinner1.floorDef = TerrainDef.Named("PavedTile");
            // The copy pushed here has no thingSetMakerDef yet. The stockpile fields set on this
            // variable near the end reach only the later stockpile push.
            BaseGen.symbolStack.Push("floor", resolveParamsStorageinner1);
            BaseGen.symbolStack.Push("roof", resolveParamsStorageinner1);
            ResolveParams resolveParamsStorageinner2 = resolveParams;
            resolveParamsStorageinner2.rect = storageinner2;
            resolveParamsStorageinner2.floorDef = TerrainDef.Named("PavedTile");
            BaseGen.symbolStack.Push("floor", resolveParamsStorageinner2);
            BaseGen.symbolStack.Push("roof", resolveParamsStorageinner2);
            ResolveParams resolveParamsStorageinner3 = resolveParams;
            resolveParamsStorageinner3.rect = storageinner3;
            resolveParamsStorageinner3.floorDef = TerrainDef.Named("PavedTile");
            BaseGen.symbolStack.Push("floor", resolveParamsStorageinner3);
            BaseGen.symbolStack.Push("roof", resolveParamsStorageinner3);
            ResolveParams resolveParamsStorageinner4 = resolveParams;
            resolveParamsStorageinner4.rect = storageinner4;
            resolveParamsStorageinner4.floorDef = TerrainDef.Named("PavedTile");
            BaseGen.symbolStack.Push("floor", resolveParamsStorageinner4);
            BaseGen.symbolStack.Push("roof", resolveParamsStorageinner4);
            // Marble edge walls on the three middle-row strips, each inside a 21×9 room block.
            ResolveParams resolveParams4Edge = resolveParams;
            resolveParams4Edge.rect = kitchensto;
            resolveParams4Edge.wallStuff = ThingDef.Named("BlocksMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", resolveParams4Edge);
            ResolveParams resolveParams5Edge = resolveParams;
            resolveParams5Edge.rect = kitchensto2;
            resolveParams5Edge.wallStuff = ThingDef.Named("BlocksMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", resolveParams5Edge);
            ResolveParams resolveParams6Edge = resolveParams;
            resolveParams6Edge.rect = kitchensto3;
            resolveParams6Edge.wallStuff = ThingDef.Named("BlocksMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", resolveParams6Edge);
            // Each strip picks a random carpet separately, so the five policestation strips can
            // end up with different carpets. RandomElement draws from every TerrainDef flagged
            // IsCarpet.
            ResolveParams resolveParamsHospital = resolveParams;
            resolveParamsHospital.floorDef = DefDatabase<TerrainDef>.AllDefsListForReading.Where((TerrainDef x) => x.IsCarpet).RandomElement();
            resolveParamsHospital.rect = policestationinner1;
            BaseGen.symbolStack.Push("floor", resolveParamsHospital);
            ResolveParams resolveParamsHospital1 = resolveParams;
            resolveParamsHospital1.floorDef = DefDatabase<TerrainDef>.AllDefsListForReading.Where((TerrainDef x) => x.IsCarpet).RandomElement();
            resolveParamsHospital1.rect = policestationinner2;
            BaseGen.symbolStack.Push("floor", resolveParamsHospital1);
            ResolveParams resolveParamsHospital2 = resolveParams;
            resolveParamsHospital2.floorDef = DefDatabase<TerrainDef>.AllDefsListForReading.Where((TerrainDef x) => x.IsCarpet).RandomElement();
            resolveParamsHospital2.rect = policestationinner3;
            BaseGen.symbolStack.Push("floor", resolveParamsHospital2);
            ResolveParams resolveParamsHospital3 = resolveParams;
            resolveParamsHospital3.floorDef = DefDatabase<TerrainDef>.AllDefsListForReading.Where((TerrainDef x) => x.IsCarpet).RandomElement();
            resolveParamsHospital3.rect = policestationinner4;
            BaseGen.symbolStack.Push("floor", resolveParamsHospital3);
            ResolveParams resolveParamshospital4 = resolveParams;
            resolveParamshospital4.rect = policestationinner5;
            resolveParamshospital4.floorDef = DefDatabase<TerrainDef>.AllDefsListForReading.Where((TerrainDef x) => x.IsCarpet).RandomElement();
            BaseGen.symbolStack.Push("floor", resolveParamshospital4);
            // The roadwalk strips each get a marble floorDef, and the green, white or black road
            // resolver decides the strip's colour.
            ResolveParams resolveParamspolicestationinner1 = resolveParams;
            resolveParamspolicestationinner1.rect = roadwalk;
            resolveParamspolicestationinner1.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", resolveParamspolicestationinner1);
            ResolveParams resolveParamspolicestationinner2 = resolveParams;
            resolveParamspolicestationinner2.rect = roadwalk1;
            resolveParamspolicestationinner2.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadWhite", resolveParamspolicestationinner2);
            ResolveParams resolveParamspolicestationinner3 = resolveParams;
            resolveParamspolicestationinner3.rect = roadwalk7;
            resolveParamspolicestationinner3.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", resolveParamspolicestationinner3);
            ResolveParams resolveParamspolicestationinner4 = resolveParams;
            resolveParamspolicestationinner4.rect = roadwalk6;
            resolveParamspolicestationinner4.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", resolveParamspolicestationinner4);
            ResolveParams resolveParamspolicestationinner5 = resolveParams;
            resolveParamspolicestationinner5.rect = roadwalk5;
            resolveParamspolicestationinner5.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", resolveParamspolicestationinner5);
            ResolveParams resolveParamspolicestationinner6 = resolveParams;
            resolveParamspolicestationinner6.rect = roadwalk4;
            resolveParamspolicestationinner6.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadWhite", resolveParamspolicestationinner6);
            ResolveParams resolveParamspolicestationinner7 = resolveParams;
            resolveParamspolicestationinner7.rect = roadwalk3;
            resolveParamspolicestationinner7.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadWhite", resolveParamspolicestationinner7);
            ResolveParams resolveParamspolicestationinner8 = resolveParams;
            resolveParamspolicestationinner8.rect = roadwalk2;
            resolveParamspolicestationinner8.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", resolveParamspolicestationinner8);
            ResolveParams resolveParamspolicestationinner9 = resolveParams;
            resolveParamspolicestationinner9.rect = roadwalk8;
            resolveParamspolicestationinner9.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", resolveParamspolicestationinner9);
            // Concrete edgeFloor on the three nested outlines around the core.
            ResolveParams resolveParamsXXX = resolveParams;
            resolveParamsXXX.rect = greenroad5;
            resolveParamsXXX.floorDef = TerrainDef.Named("Concrete");
            BaseGen.symbolStack.Push("edgeFloor", resolveParamsXXX);
            ResolveParams resolveParamsXXXX1 = resolveParams;
            resolveParamsXXXX1.rect = whiteroad3;
            resolveParamsXXXX1.floorDef = TerrainDef.Named("Concrete");
            BaseGen.symbolStack.Push("edgeFloor", resolveParamsXXXX1);
            ResolveParams resolveParamsXXXX2 = resolveParams;
            resolveParamsXXXX2.rect = greenroad6;
            resolveParamsXXXX2.floorDef = TerrainDef.Named("Concrete");
            BaseGen.symbolStack.Push("edgeFloor", resolveParamsXXXX2);
            // The six road columns and the six horizontal black strips all use FlagstoneSlate as
            // their floorDef.
            ResolveParams resolveParamsXXXXX = resolveParams;
            resolveParamsXXXXX.rect = greenroad1;
            resolveParamsXXXXX.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", resolveParamsXXXXX);
            ResolveParams resolveParamsM1 = resolveParams;
            resolveParamsM1.rect = whiteroad1;
            resolveParamsM1.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadWhite", resolveParamsM1);
            ResolveParams resolveParamsM2 = resolveParams;
            resolveParamsM2.rect = greenroad2;
            resolveParamsM2.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", resolveParamsM2);
            ResolveParams resolveParamsM3 = resolveParams;
            resolveParamsM3.rect = greenroad3;
            resolveParamsM3.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", resolveParamsM3);
            ResolveParams resolveParamsM4 = resolveParams;
            resolveParamsM4.rect = whiteroad2;
            resolveParamsM4.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadWhite", resolveParamsM4);
            ResolveParams resolveParamsM5 = resolveParams;
            resolveParamsM5.rect = greenroad4;
            resolveParamsM5.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", resolveParamsM5);
            ResolveParams resolveParamsM6 = resolveParams;
            resolveParamsM6.rect = blackroad1;
            resolveParamsM6.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", resolveParamsM6);
            ResolveParams resolveParamsM7 = resolveParams;
            resolveParamsM7.rect = blackroad2;
            resolveParamsM7.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", resolveParamsM7);
            ResolveParams resolveParamsM8 = resolveParams;
            resolveParamsM8.rect = blackroad3;
            resolveParamsM8.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", resolveParamsM8);
            ResolveParams resolveParamsM9 = resolveParams;
            resolveParamsM9.rect = blackroad4;
            resolveParamsM9.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", resolveParamsM9);
            ResolveParams resolveParamsM10 = resolveParams;
            resolveParamsM10.rect = blackroadgate1;
            resolveParamsM10.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", resolveParamsM10);
            ResolveParams resolveParamsM11 = resolveParams;
            resolveParamsM11.rect = blackroadgate2;
            resolveParamsM11.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", resolveParamsM11);
            // The south block gets plain paved tile. The north block (resolveParamsY3) gets
            // cultivated plants plus a paved edgeFloor; the edgeFloor is pushed second, so it
            // resolves first.
            ResolveParams resolveParamsY2 = resolveParams;
            resolveParamsY2.rect = defencewall2;
            resolveParamsY2.floorDef = TerrainDef.Named("PavedTile");
            BaseGen.symbolStack.Push("floor", resolveParamsY2);
            ResolveParams resolveParamsY3 = resolveParams;
            resolveParamsY3.rect = defencewall1;
            resolveParamsY3.floorDef = TerrainDef.Named("PavedTile");
            BaseGen.symbolStack.Push("cultivatedPlants", resolveParamsY3);
            BaseGen.symbolStack.Push("edgeFloor", resolveParamsY3);
            // The concrete edgeFloor copy is pushed before wallStuff is assigned, so only the
            // edge-walls copy carries granite. Both copies share the sandbag-ring rect, and
            // resolveParamsZ1 keeps the granite value when it is reused for conduits.
            ResolveParams resolveParamsZ1 = resolveParams;
            resolveParamsZ1.rect = defencesandbags;
            resolveParamsZ1.floorDef = TerrainDef.Named("Concrete");
            BaseGen.symbolStack.Push("edgeFloor", resolveParamsZ1);
            resolveParamsZ1.wallStuff = ThingDef.Named("BlocksGranite");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", resolveParamsZ1);
            // Shuttle placement reuses the south block rect, which is also the first combatant
            // lord's defend area.
            ResolveParams resolveParamsZZZ1 = resolveParams;
            resolveParamsZZZ1.rect = defencewall2;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementShuttlesPeaceful", resolveParamsZZZ1);
            // Both of these defence resolvers cover the entire site rect, not an inner ring.
            ResolveParams resolveParamsZZZ3 = resolveParams;
            resolveParamsZZZ3.rect = rect;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementDefencePeaceful", resolveParamsZZZ3);
            ResolveParams resolveParamsZZZ4 = resolveParams;
            resolveParamsZZZ4.rect = resolveParams.rect;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementDefenceSandbags", resolveParamsZZZ4);
            // The IED resolver is pushed twice, over the two rects that reach past the site rect.
            ResolveParams resolveParamsZZZ5 = resolveParams;
            resolveParamsZZZ5.rect = defenceIED;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementDefenceIED", resolveParamsZZZ5);
            ResolveParams resolveParamsZZZ6 = resolveParams;
            resolveParamsZZZ6.rect = defenceIED1;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementDefenceIED", resolveParamsZZZ6);
            ResolveParams resolveParamsZZZ7 = resolveParams;
            resolveParamsZZZ7.rect = ldr1;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementOutdoorLamps", resolveParamsZZZ7);
            ResolveParams resolveParamsZZZ8 = resolveParams;
            resolveParamsZZZ8.rect = ldr2;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementOutdoorLamps", resolveParamsZZZ8);
            // These eight copies are not pushed at this point. They are read only by the plumbing
            // pushes, when that mod is active, and by the conduit loops.
            ResolveParams resolveParamsZZ1 = resolveParams;
            resolveParamsZZ1.rect = powerlamp1;
            ResolveParams resolveParamsZZ2 = resolveParams;
            resolveParamsZZ2.rect = powerlamp2;
            ResolveParams resolveParamsZZ3 = resolveParams;
            resolveParamsZZ3.rect = powerlamp3;
            ResolveParams resolveParamsZZ4 = resolveParams;
            resolveParamsZZ4.rect = powerlamp4;
            ResolveParams resolveParamsZZ5 = resolveParams;
            resolveParamsZZ5.rect = powerlamp5;
            ResolveParams resolveParamsZZ6 = resolveParams;
            resolveParamsZZ6.rect = powerlamp6;
            ResolveParams resolveParamsZZ7 = resolveParams;
            resolveParamsZZ7.rect = powerlamp7;
            ResolveParams resolveParamsZZ8 = resolveParams;
            resolveParamsZZ8.rect = powerlamp8;
            // From here on, the symbol name decides what is built in each rect, not the variable
            // name. For example, the rect named powerplant gets the jail hallway and the rect
            // named recreation gets the jail.
            ResolveParams resolveParams9 = resolveParams;
            resolveParams9.rect = powerplant;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementJailHallway", resolveParams9);

            ResolveParams resolveParams10 = resolveParams;
            resolveParams10.rect = recreation;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementJail", resolveParams10);
            // barrack2 gets the hospital, barrack3 the hospital jail, policestation the recreation
            // room, hospital the main workshop, and hospitaljail the secondary workshop.
            ResolveParams resolveParams11 = resolveParams;
            resolveParams11.rect = barrack2;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementHospital", resolveParams11);
            ResolveParams resolveParams12 = resolveParams;
            resolveParams12.rect = barrack3;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementHospitalJail", resolveParams12);
            ResolveParams resolveParams13 = resolveParams;
            resolveParams13.rect = policestation;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRecreation", resolveParams13);
            ResolveParams resolveParams14 = resolveParams;
            resolveParams14.rect = hospital;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementWorkshopMain", resolveParams14);
            ResolveParams resolveParams15 = resolveParams;
            resolveParams15.rect = hospitaljail;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementWorkshopSec", resolveParams15);
            ResolveParams resolveParams16 = resolveParams;
            resolveParams16.rect = lab;
            // Three 21×9 blocks, lab, indoordefence and kitchen, each get the same room-block
            // resolver. Each is split by one of the marble middle-row walls pushed earlier.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoomBlock", resolveParams16);
            ResolveParams resolveParams17 = resolveParams;
            resolveParams17.rect = indoordefence;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoomBlock", resolveParams17);
            ResolveParams resolveParams18 = resolveParams;
            resolveParams18.rect = kitchen;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoomBlock", resolveParams18);
            ResolveParams resolveParams19 = resolveParams;
            resolveParams19.rect = kitchenRoom;

            // The 7×13 kitchenRoom is also the area the first worker lord defends.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementKitchen", resolveParams19);
            ResolveParams resolveParams20 = resolveParams;
            resolveParams20.rect = workshopmain;
            // The rect named workshopmain gets kitchen storage and, near the end, the food
            // stockpile as well.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementKitchenStorage", resolveParams20);
            ResolveParams resolveParams21 = resolveParams;
            resolveParams21.rect = workshopsec;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementHydroponics", resolveParams21);
            // The four 21×4 strips at the outer corners get the solar, fuel and misc power plants
            // and the scanners.
            ResolveParams resolveParams22 = resolveParams;
            resolveParams22.rect = powerplaint;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementPowerPlantSolar", resolveParams22);
            ResolveParams resolveParams23 = resolveParams;
            resolveParams23.rect = powerplanta;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementPowerPlantFuel", resolveParams23);
            ResolveParams resolveParams24 = resolveParams;
            resolveParams24.rect = powerplantb;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementPowerPlantMisc", resolveParams24);
            ResolveParams resolveParams26 = resolveParams;
            resolveParams26.rect = powerplantc;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementScanners", resolveParams26);
            // Roofs only the four 3-wide columns and the top row inside the scanner strip, leaving
            // the gaps between the columns open.
            ResolveParams resolveParamsPC = resolveParams;
            resolveParamsPC.rect = powerplantc1;
            BaseGen.symbolStack.Push("roof", resolveParamsPC);
            ResolveParams resolveParamsPC2 = resolveParams;
            resolveParamsPC2.rect = powerplantc2;
            BaseGen.symbolStack.Push("roof", resolveParamsPC2);
            ResolveParams resolveParamsPC3 = resolveParams;
            resolveParamsPC3.rect = powerplantc3;
            BaseGen.symbolStack.Push("roof", resolveParamsPC3);
            ResolveParams resolveParamsPC4 = resolveParams;
            resolveParamsPC4.rect = powerplantc4;
            BaseGen.symbolStack.Push("roof", resolveParamsPC4);
            ResolveParams resolveParamsPC5 = resolveParams;
            resolveParamsPC5.rect = powerplantc5;
            BaseGen.symbolStack.Push("roof", resolveParamsPC5);
            ResolveParams resolveParamsLab = resolveParams;
            resolveParamsLab.rect = extra1;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementLab", resolveParamsLab);
            ResolveParams resolveParamsExtra1 = resolveParams;
            resolveParamsExtra1.rect = extra2;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementExtra1", resolveParamsExtra1);
            ResolveParams resolveParams25 = resolveParams;
            resolveParams25.rect = bathroom;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementBathroom", resolveParams25);
            ResolveParams resolveParams28 = resolveParams;
            resolveParams28.rect = garage;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementGarage", resolveParams28);
            // garageextra, between the police-station block and the south block, is only roofed.
            ResolveParams resolveParams27 = resolveParams;
            resolveParams27.rect = garageextra;
            BaseGen.symbolStack.Push("roof", resolveParams27);

            // Dubs Bad Hygiene is detected either by package id or by display name. When found, it
            // adds a water facility over the outermost outline and one plumbing symbol per room
            // copy and per lamp box. Each pushed copy holds only the field values set up to this
            // point.
            if (ModsConfig.IsActive("Dubwise.DubsBadHygiene") || ModLister.HasActiveModWithName("Dubs Bad Hygiene"))
            {
                ResolveParams resolveParams29 = resolveParams;
                resolveParams29.rect = greenroad6;
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementWaterFacility", resolveParams29);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams3);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams10);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams11);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams12);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams13);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams14);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams15);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams16);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams17);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams18);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams19);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams20);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams21);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParamsLab);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParamsExtra1);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams25);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParams28);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParamsY2);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParamsY3);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParamsZZ1);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParamsZZ2);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParamsZZ3);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParamsZZ4);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParamsZZ5);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParamsZZ6);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParamsZZ7);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", resolveParamsZZ8);
            }

            // When Vanilla Vehicles Expanded is detected by id or by name, the area east of the
            // ring is floored with concrete.
            if (ModsConfig.IsActive("OskarPotocki.VanillaVehiclesExpanded") || ModLister.HasActiveModWithName("Vanilla Vehicles Expanded"))
            {
                ResolveParams resolveParamsG = resolveParams;
                resolveParamsG.rect = drones;
                resolveParamsG.floorDef = TerrainDef.Named("Concrete");
                BaseGen.symbolStack.Push("floor", resolveParamsG);
            }

            // resolveParams11 was already pushed for the hospital, so setting thingSetMakerDef now
            // affects only this stockpile push. This stockpile sets no stockpileMarketValue, so it
            // keeps the base copy's value.
            resolveParams11.thingSetMakerDef = KurinDefOf.KurinSettlement_MedicalStockpile;
            BaseGen.symbolStack.Push("stockpile", resolveParams11);

            // Food goes to the workshopmain rect, worth 10000; apparel and weapons are each 5000,
            // and resources and exotic goods are each 10000, across the four storage strips.
            resolveParams20.thingSetMakerDef = KurinDefOf.KurinSettlement_FoodStockpile;
            resolveParams20.stockpileMarketValue = 10000f;
            BaseGen.symbolStack.Push("stockpile", resolveParams20);

            resolveParamsStorageinner1.thingSetMakerDef = KurinDefOf.KurinSettlement_ApparelStockpile;
            resolveParamsStorageinner1.stockpileMarketValue = 5000f;
            BaseGen.symbolStack.Push("stockpile", resolveParamsStorageinner1);

            resolveParamsStorageinner2.thingSetMakerDef = KurinDefOf.KurinSettlement_WeaponStockpile;
            resolveParamsStorageinner2.stockpileMarketValue = 5000f;
            BaseGen.symbolStack.Push("stockpile", resolveParamsStorageinner2);

            resolveParamsStorageinner3.thingSetMakerDef = KurinDefOf.KurinSettlement_ResourceStockpile;
            resolveParamsStorageinner3.stockpileMarketValue = 10000f;
            BaseGen.symbolStack.Push("stockpile", resolveParamsStorageinner3);

            resolveParamsStorageinner4.thingSetMakerDef = KurinDefOf.KurinSettlement_ExoticStockpile;
            resolveParamsStorageinner4.stockpileMarketValue = 10000f;
            BaseGen.symbolStack.Push("stockpile", resolveParamsStorageinner4);

            {
                // The lord is created now, before BaseGen runs, so the pawnGroup symbol can attach
                // spawned pawns to it. The defend point is the centre of the south block:
                // (c.x-10+10, c.z-43+8) = (c.x, c.z-35). attackWhenPlayerBecameEnemy was set to
                // true, so the flag passed is true.
                Lord lord = resolveParams.settlementLord = LordMaker.MakeNewLord(livefaction, new LordJob_DefendKurinSettlement_Peaceful(livefaction, resolveParamsY2.rect.CenterCell, resolveParams.attackWhenPlayerBecameEnemy ?? false), map);
                TraverseParms traverseParms = TraverseParms.For(TraverseMode.PassDoors);
                ResolveParams resolveParams4 = resolveParams;
                resolveParams4.rect = rect;
                // Assigning settlementLord on resolveParams before copying means this copy carries
                // the new lord in both settlementLord and singlePawnLord. Copies pushed earlier
                // were taken before any lord existed.
                resolveParams4.faction = resolveParams.faction;
                resolveParams4.singlePawnLord = lord;
                // resolveParams never sets pawnGroupKindDef, so this always falls back to
                // PawnGroupKindDefOf.Settlement.
                resolveParams4.pawnGroupKindDef = resolveParams.pawnGroupKindDef ?? PawnGroupKindDefOf.Settlement;
                // No predicate is set on resolveParams, so the lambda is always used. Each pawn
                // spawn cell must reach the map edge through doors, using the traverse settings
                // captured just above.
                resolveParams4.singlePawnSpawnCellExtraPredicate = resolveParams.singlePawnSpawnCellExtraPredicate ?? ((IntVec3 x) => map.reachability.CanReachMapEdge(x, traverseParms));
                // The base copy never gets pawnGroupMakerParams, so this branch always runs and
                // each group builds its own PawnGroupMakerParms.
                if (resolveParams4.pawnGroupMakerParams == null)
                {
                    resolveParams4.pawnGroupMakerParams = new PawnGroupMakerParms();
                    resolveParams4.pawnGroupMakerParams.tile = map.Tile;
                    resolveParams4.pawnGroupMakerParams.faction = resolveParams.faction;
                    // Draws this group's budget between 1350 and 1900 points.
                    resolveParams4.pawnGroupMakerParams.points = CombatantPawnsPoints.RandomInRange;
                    resolveParams4.pawnGroupMakerParams.inhabitants = true;
                    // settlementPawnGroupSeed is never set on resolveParams, so this passes the
                    // struct's default value.
                    resolveParams4.pawnGroupMakerParams.seed = resolveParams.settlementPawnGroupSeed;
                }
                BaseGen.symbolStack.Push("pawnGroup", resolveParams4);
            }
            {
                // Second combatant group, with the same settings and a separate draw of 1350 to
                // 1900 points. Its lord defends the centre of the north block at (c.x, c.z+35).
                Lord lord2 = resolveParams.settlementLord = LordMaker.MakeNewLord(livefaction, new LordJob_DefendKurinSettlement_Peaceful(livefaction, resolveParamsY3.rect.CenterCell, resolveParams.attackWhenPlayerBecameEnemy ?? false), map);
                TraverseParms traverseParms2 = TraverseParms.For(TraverseMode.PassDoors);
                ResolveParams resolveParams4B = resolveParams;
                resolveParams4B.rect = rect;
                resolveParams4B.faction = resolveParams.faction;
                resolveParams4B.singlePawnLord = lord2;
                resolveParams4B.pawnGroupKindDef = resolveParams.pawnGroupKindDef ?? PawnGroupKindDefOf.Settlement;
                resolveParams4B.singlePawnSpawnCellExtraPredicate = resolveParams.singlePawnSpawnCellExtraPredicate ?? ((IntVec3 x) => map.reachability.CanReachMapEdge(x, traverseParms2));
                if (resolveParams4B.pawnGroupMakerParams == null)
                {
                    resolveParams4B.pawnGroupMakerParams = new PawnGroupMakerParms();
                    resolveParams4B.pawnGroupMakerParams.tile = map.Tile;
                    resolveParams4B.pawnGroupMakerParams.faction = resolveParams.faction;
                    resolveParams4B.pawnGroupMakerParams.points = CombatantPawnsPoints.RandomInRange;
                    resolveParams4B.pawnGroupMakerParams.inhabitants = true;
                    resolveParams4B.pawnGroupMakerParams.seed = resolveParams.settlementPawnGroupSeed;
                }
                BaseGen.symbolStack.Push("pawnGroup", resolveParams4B);
            }
            {
                // Third combatant group on the low 250 to 550 budget. greenroad6 is centred on c,
                // so its CenterCell, (c.x-38+38, c.z-47+47), is c itself.
                Lord lord3 = resolveParams.settlementLord = LordMaker.MakeNewLord(livefaction, new LordJob_DefendKurinSettlement_Peaceful(livefaction, resolveParamsXXXX2.rect.CenterCell, resolveParams.attackWhenPlayerBecameEnemy ?? false), map);
                TraverseParms traverseParms3 = TraverseParms.For(TraverseMode.PassDoors);
                ResolveParams resolveParams4L = resolveParams;
                resolveParams4L.rect = rect;
                resolveParams4L.faction = resolveParams.faction;
                resolveParams4L.singlePawnLord = lord3;
                resolveParams4L.pawnGroupKindDef = resolveParams.pawnGroupKindDef ?? PawnGroupKindDefOf.Settlement;
                resolveParams4L.singlePawnSpawnCellExtraPredicate = resolveParams.singlePawnSpawnCellExtraPredicate ?? ((IntVec3 x) => map.reachability.CanReachMapEdge(x, traverseParms3));
                if (resolveParams4L.pawnGroupMakerParams == null)
                {
                    resolveParams4L.pawnGroupMakerParams = new PawnGroupMakerParms();
                    resolveParams4L.pawnGroupMakerParams.tile = map.Tile;
                    resolveParams4L.pawnGroupMakerParams.faction = resolveParams.faction;
                    resolveParams4L.pawnGroupMakerParams.points = CombatantPawnsPointsLow.RandomInRange;
                    resolveParams4L.pawnGroupMakerParams.inhabitants = true;
                    resolveParams4L.pawnGroupMakerParams.seed = resolveParams.settlementPawnGroupSeed;
                }
                BaseGen.symbolStack.Push("pawnGroup", resolveParams4L);
            }
            {
                // Worker groups use a worker lord job and spawn within republicfact. This one's
                // lord centres on kitchenRoom: (c.x-20+3, c.z-24+6) = (c.x-17, c.z-18).
                Lord lord4 = resolveParams.settlementLord = LordMaker.MakeNewLord(livefaction, new LordJob_DefendKurinSettlement_Worker(livefaction, resolveParams19.rect.CenterCell, resolveParams.attackWhenPlayerBecameEnemy ?? false), map);
                TraverseParms traverseParms4 = TraverseParms.For(TraverseMode.PassDoors);
                ResolveParams resolveParams4LD = resolveParams;
                resolveParams4LD.rect = republicfact;
                resolveParams4LD.faction = resolveParams.faction;
                resolveParams4LD.singlePawnLord = lord4;
                // The kind is set directly to Kurin_Laboratores rather than falling back to
                // Settlement.
                resolveParams4LD.pawnGroupKindDef = KurinDefOf.Kurin_Laboratores;
                resolveParams4LD.singlePawnSpawnCellExtraPredicate = resolveParams.singlePawnSpawnCellExtraPredicate ?? ((IntVec3 x) => map.reachability.CanReachMapEdge(x, traverseParms4));
                if (resolveParams4LD.pawnGroupMakerParams == null)
                {
                    resolveParams4LD.pawnGroupMakerParams = new PawnGroupMakerParms();
                    resolveParams4LD.pawnGroupMakerParams.tile = map.Tile;
                    resolveParams4LD.pawnGroupMakerParams.faction = resolveParams.faction;
                    resolveParams4LD.pawnGroupMakerParams.points = WorkerPawnsPointsLow.RandomInRange;
                    resolveParams4LD.pawnGroupMakerParams.inhabitants = true;
                    resolveParams4LD.pawnGroupMakerParams.seed = resolveParams.settlementPawnGroupSeed;
                }
                BaseGen.symbolStack.Push("pawnGroup", resolveParams4LD);
            }
            {
                // Second Kurin_Laboratores group on the full worker budget. Its lord centres on
                // the hospital rect at (c.x, c.z+18).
                Lord lord4 = resolveParams.settlementLord = LordMaker.MakeNewLord(livefaction, new LordJob_DefendKurinSettlement_Worker(livefaction, resolveParams14.rect.CenterCell, resolveParams.attackWhenPlayerBecameEnemy ?? false), map);
                TraverseParms traverseParms4 = TraverseParms.For(TraverseMode.PassDoors);
                ResolveParams resolveParams4LC = resolveParams;
                resolveParams4LC.rect = republicfact;
                resolveParams4LC.faction = resolveParams.faction;
                resolveParams4LC.singlePawnLord = lord4;
                resolveParams4LC.pawnGroupKindDef = KurinDefOf.Kurin_Laboratores;
                resolveParams4LC.singlePawnSpawnCellExtraPredicate = resolveParams.singlePawnSpawnCellExtraPredicate ?? ((IntVec3 x) => map.reachability.CanReachMapEdge(x, traverseParms4));
                if (resolveParams4LC.pawnGroupMakerParams == null)
                {
                    resolveParams4LC.pawnGroupMakerParams = new PawnGroupMakerParms();
                    resolveParams4LC.pawnGroupMakerParams.tile = map.Tile;
                    resolveParams4LC.pawnGroupMakerParams.faction = resolveParams.faction;
                    resolveParams4LC.pawnGroupMakerParams.points = WorkerPawnsPoints.RandomInRange;
                    resolveParams4LC.pawnGroupMakerParams.inhabitants = true;
                    resolveParams4LC.pawnGroupMakerParams.seed = resolveParams.settlementPawnGroupSeed;
                }
                BaseGen.symbolStack.Push("pawnGroup", resolveParams4LC);
            }
            {
                // Third Kurin_Laboratores group on the low budget. Its lord centres on the
                // hospitaljail rect at (c.x+24, c.z+18).
                Lord lord4 = resolveParams.settlementLord = LordMaker.MakeNewLord(livefaction, new LordJob_DefendKurinSettlement_Worker(livefaction, resolveParams15.rect.CenterCell, resolveParams.attackWhenPlayerBecameEnemy ?? false), map);
                TraverseParms traverseParms4 = TraverseParms.For(TraverseMode.PassDoors);
                ResolveParams resolveParams4LB = resolveParams;
                resolveParams4LB.rect = republicfact;
                resolveParams4LB.faction = resolveParams.faction;
                resolveParams4LB.singlePawnLord = lord4;
                resolveParams4LB.pawnGroupKindDef = KurinDefOf.Kurin_Laboratores;
                resolveParams4LB.singlePawnSpawnCellExtraPredicate = resolveParams.singlePawnSpawnCellExtraPredicate ?? ((IntVec3 x) => map.reachability.CanReachMapEdge(x, traverseParms4));
                if (resolveParams4LB.pawnGroupMakerParams == null)
                {
                    resolveParams4LB.pawnGroupMakerParams = new PawnGroupMakerParms();
                    resolveParams4LB.pawnGroupMakerParams.tile = map.Tile;
                    resolveParams4LB.pawnGroupMakerParams.faction = resolveParams.faction;
                    resolveParams4LB.pawnGroupMakerParams.points = WorkerPawnsPointsLow.RandomInRange;
                    resolveParams4LB.pawnGroupMakerParams.inhabitants = true;
                    resolveParams4LB.pawnGroupMakerParams.seed = resolveParams.settlementPawnGroupSeed;
                }
                BaseGen.symbolStack.Push("pawnGroup", resolveParams4LB);
            }
            {
                // Peaceful-kind group on the full worker budget. Its lord centres on the extra1
                // rect at (c.x+24, c.z+33).
                Lord lord4 = resolveParams.settlementLord = LordMaker.MakeNewLord(livefaction, new LordJob_DefendKurinSettlement_Worker(livefaction, resolveParamsLab.rect.CenterCell, resolveParams.attackWhenPlayerBecameEnemy ?? false), map);
                TraverseParms traverseParms4 = TraverseParms.For(TraverseMode.PassDoors);
                ResolveParams resolveParams4LA = resolveParams;
                resolveParams4LA.rect = republicfact;
                resolveParams4LA.faction = resolveParams.faction;
                resolveParams4LA.singlePawnLord = lord4;
                resolveParams4LA.pawnGroupKindDef = PawnGroupKindDefOf.Peaceful;
                resolveParams4LA.singlePawnSpawnCellExtraPredicate = resolveParams.singlePawnSpawnCellExtraPredicate ?? ((IntVec3 x) => map.reachability.CanReachMapEdge(x, traverseParms4));
                if (resolveParams4LA.pawnGroupMakerParams == null)
                {
                    resolveParams4LA.pawnGroupMakerParams = new PawnGroupMakerParms();
                    resolveParams4LA.pawnGroupMakerParams.tile = map.Tile;
                    resolveParams4LA.pawnGroupMakerParams.faction = resolveParams.faction;
                    resolveParams4LA.pawnGroupMakerParams.points = WorkerPawnsPoints.RandomInRange;
                    resolveParams4LA.pawnGroupMakerParams.inhabitants = true;
                    resolveParams4LA.pawnGroupMakerParams.seed = resolveParams.settlementPawnGroupSeed;
                }
                BaseGen.symbolStack.Push("pawnGroup", resolveParams4LA);
            }
            {
                // The last group passes false for the attack flag instead of the settlement's
                // flag. Its lord centres on policestation at (c.x, c.z-18).
                Lord lord5 = resolveParams.settlementLord = LordMaker.MakeNewLord(livefaction, new LordJob_DefendKurinSettlement_Worker(livefaction, resolveParams13.rect.CenterCell, false), map);
                TraverseParms traverseParms5 = TraverseParms.For(TraverseMode.PassDoors);
                ResolveParams resolveParams4S = resolveParams;
                resolveParams4S.rect = republicfact;
                resolveParams4S.faction = resolveParams.faction;
                resolveParams4S.singlePawnLord = lord5;
                resolveParams4S.pawnGroupKindDef = PawnGroupKindDefOf.Peaceful;
                resolveParams4S.singlePawnSpawnCellExtraPredicate = resolveParams.singlePawnSpawnCellExtraPredicate ?? ((IntVec3 x) => map.reachability.CanReachMapEdge(x, traverseParms5));
                if (resolveParams4S.pawnGroupMakerParams == null)
                {
                    resolveParams4S.pawnGroupMakerParams = new PawnGroupMakerParms();
                    resolveParams4S.pawnGroupMakerParams.tile = map.Tile;
                    resolveParams4S.pawnGroupMakerParams.faction = resolveParams.faction;
                    resolveParams4S.pawnGroupMakerParams.points = WorkerPawnsPoints.RandomInRange;
                    resolveParams4S.pawnGroupMakerParams.inhabitants = true;
                    resolveParams4S.pawnGroupMakerParams.seed = resolveParams.settlementPawnGroupSeed;
                }
                BaseGen.symbolStack.Push("pawnGroup", resolveParams4S);
            }

            // These loops edit the map immediately, before BaseGen.Generate, so anything the
            // pushed symbols later place is not undone by this clearing.
            foreach (IntVec3 item2 in rect)
            {
                tmpThingsToDestroy.Clear();
                // The cell's thing list is copied first because Destroy takes things off that same
                // list, which would break iteration over it. Things that are not destroyable stay
                // in place.
                tmpThingsToDestroy.AddRange(item2.GetThingList(map));
                for (int i4 = 0; i4 < tmpThingsToDestroy.Count; i4++)
                {
                    if (tmpThingsToDestroy[i4].def.destroyable)
                    {
                        tmpThingsToDestroy[i4].Destroy();
                    }
                }
                // Roofs are cleared cell by cell across the whole site rect; the roof symbols on
                // the stack add roofs back afterwards.
                BaseGen.globalSettings.map.roofGrid.SetRoof(item2, null);
            }
            // Cells whose terrain cannot carry heavy buildings are dried, along with up to eight
            // random neighbours each.
            foreach (IntVec3 item3 in rect)
            {
                if (!map.terrainGrid.TerrainAt(item3).affordances.Contains(TerrainAffordanceDefOf.Heavy))
                {
                    CompTerrainPumpDry.AffectCell(map, item3);
                    for (int i5 = 0; i5 < 8; i5++)
                    {
                        // The offset lies within a radius of 3 cells. For example, an offset of
                        // (2.1, 0, -1.4) from cell (50, 60), whose centre is (50.5, 60.5), lands
                        // at (52.6, 59.1), which gives cell (52, 59).
                        Vector3 offset = (Rand.InsideUnitCircleVec3 * 3f);
                        IntVec3 near = IntVec3.FromVector3(item3.ToVector3Shifted() + offset);
                        // Neighbours can fall off the map near its edge, so only in-bounds ones
                        // are dried.
                        if (near.InBounds(map))
                        {
                            CompTerrainPumpDry.AffectCell(map, near);
                        }
                    }
                }
            }
            foreach (IntVec3 item4 in rect)
            {
                // Any steam geyser inside the site rect is despawned; cells without one yield
                // null, and the call is skipped.
                Building_SteamGeyser firstThing = item4.GetFirstThing<Building_SteamGeyser>(map);
                firstThing?.DeSpawn();
            }
            // Adds a constructed roof on the storage1 outline, wherever it is not already roofed.
            RoofGrid roofGrid = BaseGen.globalSettings.map.roofGrid;
            RoofDef roofConstructed = RoofDefOf.RoofConstructed;
            foreach (IntVec3 edgeCell in resolveParams3.rect.EdgeCells)
            {
                if (!roofGrid.Roofed(edgeCell))
                {
                    roofGrid.SetRoof(edgeCell, roofConstructed);
                }
            }
            // Strips the top terrain layer, such as floors, from every site cell and drops the
            // leavings. This happens before any floor symbol resolves.
            foreach (IntVec3 item5 in rect)
            {
                map.terrainGrid.RemoveTopLayer(item5, doLeavings: true);
            }
            // Same roofing for the barrack1 outline, which lies inside storage1.
            foreach (IntVec3 edgeCell2 in resolveParams2.rect.EdgeCells)
            {
                if (!roofGrid.Roofed(edgeCell2))
                {
                    roofGrid.SetRoof(edgeCell2, roofConstructed);
                }
            }
            // Conduits follow the outline of each room and block. The in-bounds check is needed
            // because these rects are not clipped; for example, the sandbag ring reaches c.z-46,
            // while CanScatterAt only guarantees that c.z-45 is on the map.
            foreach (IntVec3 edgeCell3 in resolveParams3.rect.EdgeCells)
            {
                if (edgeCell3.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell3, resolveParams3);
                }
            }
            foreach (IntVec3 edgeCell4 in resolveParams2.rect.EdgeCells)
            {
                if (edgeCell4.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell4, resolveParams2);
                }
            }
            foreach (IntVec3 edgeCell5 in resolveParams13.rect.EdgeCells)
            {
                if (edgeCell5.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell5, resolveParams13);
                }
            }
            foreach (IntVec3 edgeCell6 in resolveParams14.rect.EdgeCells)
            {
                if (edgeCell6.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell6, resolveParams14);
                }
            }
            foreach (IntVec3 edgeCell7 in resolveParams15.rect.EdgeCells)
            {
                if (edgeCell7.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell7, resolveParams15);
                }
            }
            foreach (IntVec3 edgeCell8 in resolveParams16.rect.EdgeCells)
            {
                if (edgeCell8.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell8, resolveParams16);
                }
            }
            foreach (IntVec3 edgeCell9 in resolveParams17.rect.EdgeCells)
            {
                if (edgeCell9.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell9, resolveParams17);
                }
            }
            foreach (IntVec3 edgeCell10 in resolveParams18.rect.EdgeCells)
            {
                if (edgeCell10.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell10, resolveParams18);
                }
            }
            foreach (IntVec3 edgeCell11 in resolveParams19.rect.EdgeCells)
            {
                if (edgeCell11.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell11, resolveParams19);
                }
            }
            foreach (IntVec3 edgeCell12 in resolveParams20.rect.EdgeCells)
            {
                if (edgeCell12.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell12, resolveParams20);
                }
            }
            foreach (IntVec3 edgeCell13 in resolveParams21.rect.EdgeCells)
            {
                if (edgeCell13.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell13, resolveParams21);
                }
            }
            foreach (IntVec3 edgeCell14 in resolveParams11.rect.EdgeCells)
            {
                if (edgeCell14.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell14, resolveParams11);
                }
            }
            // barrack3 (c.x-34..c.x-24) shares column c.x-24 with barrack2 (c.x-24..c.x-14). The
            // barrack2 loop above has already laid conduits there, so TrySpawnPowerConduit skips
            // those cells here.
            foreach (IntVec3 edgeCell15 in resolveParams12.rect.EdgeCells)
            {
                if (edgeCell15.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell15, resolveParams12);
                }
            }
            foreach (IntVec3 edgeCell16 in resolveParams10.rect.EdgeCells)
            {
                if (edgeCell16.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell16, resolveParams10);
                }
            }
            foreach (IntVec3 edgeCell17 in resolveParamsLab.rect.EdgeCells)
            {
                if (edgeCell17.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell17, resolveParamsLab);
                }
            }
            foreach (IntVec3 edgeCell18 in resolveParamsExtra1.rect.EdgeCells)
            {
                if (edgeCell18.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell18, resolveParamsExtra1);
                }
            }
            foreach (IntVec3 edgeCell19 in resolveParams25.rect.EdgeCells)
            {
                if (edgeCell19.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell19, resolveParams25);
                }
            }
            foreach (IntVec3 edgeCell20 in resolveParamsY2.rect.EdgeCells)
            {
                if (edgeCell20.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell20, resolveParamsY2);
                }
            }
            foreach (IntVec3 edgeCell21 in resolveParamsY3.rect.EdgeCells)
            {
                if (edgeCell21.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell21, resolveParamsY3);
                }
            }
            foreach (IntVec3 edgeCell22 in resolveParams28.rect.EdgeCells)
            {
                if (edgeCell22.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell22, resolveParams28);
                }
            }
            // Runs conduits along the whole sandbag-ring outline, on the same cells where granite
            // walls will resolve later.
            foreach (IntVec3 edgeCell23 in resolveParamsZ1.rect.EdgeCells)
            {
                if (edgeCell23.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell23, resolveParamsZ1);
                }
            }
            // The eight lamp boxes exist only to take part in this outline wiring and the plumbing
            // pushes.
            foreach (IntVec3 edgeCell35 in resolveParamsZZ1.rect.EdgeCells)
            {
                if (edgeCell35.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell35, resolveParamsZZ1);
                }
            }
            foreach (IntVec3 edgeCell36 in resolveParamsZZ2.rect.EdgeCells)
            {
                if (edgeCell36.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell36, resolveParamsZZ2);
                }
            }
            foreach (IntVec3 edgeCell37 in resolveParamsZZ3.rect.EdgeCells)
            {
                if (edgeCell37.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell37, resolveParamsZZ3);
                }
            }
            foreach (IntVec3 edgeCell38 in resolveParamsZZ4.rect.EdgeCells)
            {
                if (edgeCell38.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell38, resolveParamsZZ4);
                }
            }
            foreach (IntVec3 edgeCell39 in resolveParamsZZ5.rect.EdgeCells)
            {
                if (edgeCell39.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell39, resolveParamsZZ5);
                }
            }
            foreach (IntVec3 edgeCell40 in resolveParamsZZ6.rect.EdgeCells)
            {
                if (edgeCell40.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell40, resolveParamsZZ6);
                }
            }
            foreach (IntVec3 edgeCell41 in resolveParamsZZ7.rect.EdgeCells)
            {
                if (edgeCell41.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell41, resolveParamsZZ7);
                }
            }
            foreach (IntVec3 edgeCell42 in resolveParamsZZ8.rect.EdgeCells)
            {
                if (edgeCell42.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell42, resolveParamsZZ8);
                }
            }
            // Resolves every pushed symbol against BaseGen.globalSettings.map, which was set at
            // the start of this method. It has to come last, after the lords are created and the
            // ground is prepared.
            BaseGen.Generate();
        }

        /// <summary>
        /// Spawns one conduit at c for rp.faction on the BaseGen map, or returns null when the cell
        /// holds anything that is not destroyable or that already transmits power. Callers ignore
        /// the returned thing.
        /// </summary>
        private Thing TrySpawnPowerConduit(IntVec3 c, ResolveParams rp)
        {
            Map map = BaseGen.globalSettings.map;
            List<Thing> thingList = c.GetThingList(map);
            for (int i = 0; i < thingList.Count; i++)
            {
                // A thing that survived the clearing loop because it is not destroyable blocks
                // placement here.
                if (!thingList[i].def.destroyable)
                {
                    return null;
                }
                // Prevents a second conduit wherever two outlines share a cell.
                if (thingList[i].HasComp<CompPowerTransmitter>())
                {
                    return null;
                }
            }
            ThingDef powerConduit = ThingDefOf.PowerConduit;
            Thing thing = ThingMaker.MakeThing(powerConduit);
            // The faction is set before spawning, so the conduit belongs to the settlement's
            // faction from the moment it appears.
            thing.SetFaction(rp.faction);
            return GenSpawn.Spawn(thing, c, map);
        }
    }
}
