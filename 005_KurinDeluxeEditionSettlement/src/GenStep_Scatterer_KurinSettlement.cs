/*
 * Builds one fixed-layout settlement at a chosen centre cell during map generation, owned by the
 * map's non-player owner or otherwise a random enemy faction. CanScatterAt accepts a centre only
 * if it is open, unroofed, reachable from the map edge and leaves a 91 by 91 square inside the
 * map. ScatterAt then defines dozens of rectangles as offsets from that centre and pushes one or
 * more BaseGen symbols for each onto the shared symbol stack, each with its own copy of
 * ResolveParams. Before BaseGen.Generate resolves the stack, it edits the map directly: it clears
 * the main area, dries soft ground, removes geysers, roofs the store edges and lays power conduits
 * around most rooms.
 */
using System.Collections.Generic;
using System.Linq;
using Verse;
using RimWorld;
using RimWorld.BaseGen;
using Verse.AI.Group;
using UnityEngine;
using KurinDeluxeEdition;

namespace KurinDeluxeEditionSettlement
{
    /// <summary>
    /// The base scatterer supplies candidate cells; this class narrows them in CanScatterAt and
    /// builds the settlement in ScatterAt.
    /// </summary>
    public class GenStep_Scatterer_KurinSettlement : GenStep_Scatterer
    {
        /// <summary>
        /// Combat points for the defending pawn group. A value between 8150 and 10600 is drawn only
        /// when ScatterAt has to build its own PawnGroupMakerParms.
        /// </summary>
        public static readonly FloatRange DefaultPawnsPoints = new FloatRange(8150f, 10600f);

        /// <summary>
        /// Both bounds are used as fixed sizes, not as a random range: min (91) is the width and
        /// the placement-check square, and max (109) is the height of the main settlement
        /// rectangle.
        /// </summary>
        private static readonly IntRange SettlementSizeRange = new IntRange(91, 109);

        /// <summary>
        /// Shared scratch buffer for the clearing pass. Destroying a thing changes that cell's own
        /// thing list, so each cell's list is copied here first and the copy is walked instead.
        /// </summary>
        private static List<Thing> tmpThingsToDestroy = new List<Thing>();

        /// <summary>
        /// Fixed value that the map generator mixes into this step's random seed, so a given map
        /// repeats the same random choices here.
        /// </summary>
        public override int SeedPart
        {
            get
            {
                return 1806208471;
            }
        }

        /// <summary>
        /// Accepts a centre cell only if the base scatterer's checks pass, a pawn can stand on it,
        /// it has no roof, a path through doors reaches the map edge, and the 91 by 91 square
        /// around it fits inside the map. The first failing test returns false.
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
            // Cells cut off from the map edge are rejected here. ScatterAt later lets pawns spawn
            // only on cells that pass this same edge test.
            if (!map.reachability.CanReachMapEdge(c, TraverseParms.For(TraverseMode.PassDoors)))
            {
                return false;
            }
            int size = SettlementSizeRange.min;
            // With size = 91 the square starts 45 cells left of and below c, so it spans c-45 to
            // c+45 on both axes.
            CellRect other = new CellRect(c.x - size / 2, c.z - size / 2, size, size);
            // Example: on a 250 by 250 map, c.x = 40 puts the square's left side at x = -5, so it
            // is not contained and the cell is rejected. On that axis only c.x from 45 to 204
            // passes.
            if (!other.FullyContainedWithin(new CellRect(0, 0, map.Size.x, map.Size.z)))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the settlement around c in three phases. First it defines every rectangle as an
        /// offset from c. Then it pushes symbols for those rectangles. Finally it edits the map
        /// directly before BaseGen.Generate resolves the stack. Because everything is keyed to c
        /// and several parameter copies are reused for stockpiles, plumbing and conduit rings,
        /// moving a rectangle moves all of those uses with it.
        /// </summary>
        protected override void ScatterAt(IntVec3 c, Map map, GenStepParams parms, int stackCount = 1)
        {
            int min = SettlementSizeRange.min;
            int max = SettlementSizeRange.max;
            int num = 11;
            int num2 = 7;
            int num3 = 21;
            int num4 = 19;
            int num5 = 4;
            // Main rectangle: min/2 = 45 and max/2 = 54, so it spans x from c.x-45 to c.x+45 and z
            // from c.z-54 to c.z+54. It is taller than the 91 square that CanScatterAt checked, so
            // it can reach past the map until the clip below.
            CellRect rect = new CellRect(c.x - min / 2, c.z - max / 2, min, max);
            // rect2 (11 by 7) spans x c.x-5 to c.x+5 and z c.z-3 to c.z+3. rect3 (21 by 19)
            // surrounds it, spanning c.x-10 to c.x+10 and c.z-9 to c.z+9.
            CellRect rect2 = new CellRect(c.x - num / 2, c.z - num2 / 2, num, num2);
            CellRect rect3 = new CellRect(c.x - num3 / 2, c.z - num4 / 2, num3, num4);
            // rect4 to rect7 form a ring between rect2 and rect3, and their corners overlap. Two 4
            // by 17 columns sit at x c.x+6..c.x+9 and c.x-9..c.x-6. Two 19 by 5 rows sit at z
            // c.z+4..c.z+8 and c.z-8..c.z-4.
            CellRect rect4 = new CellRect(c.x + 6, c.z - 8, num5, 17);
            CellRect rect5 = new CellRect(c.x - 9, c.z - 8, num5, 17);
            CellRect rect6 = new CellRect(c.x - 9, c.z + 4, 19, 5);
            CellRect rect7 = new CellRect(c.x - 9, c.z - 8, 19, 5);
            CellRect rect8 = new CellRect(c.x - 24, c.z + 12, 11, 13);
            CellRect rect9 = new CellRect(c.x - 34, c.z + 12, 11, 13);
            CellRect rect10 = new CellRect(c.x - 10, c.z - 24, 21, 13);
            // rect11 to rect15 stack into eleven contiguous rows, z c.z-23 to c.z-13, all spanning
            // x c.x-9 to c.x+9. That is exactly the interior of rect10, which spans x c.x-10 to
            // c.x+10 and z c.z-24 to c.z-12.
            CellRect rect11 = new CellRect(c.x - 9, c.z - 16, 19, 4);
            CellRect rect12 = new CellRect(c.x - 9, c.z - 23, 19, 4);
            CellRect rect13 = new CellRect(c.x - 9, c.z - 19, 19, 1);
            CellRect rect14 = new CellRect(c.x - 9, c.z - 17, 19, 1);
            CellRect rect15 = new CellRect(c.x - 9, c.z - 18, 19, 1);
            CellRect rect16 = new CellRect(c.x - 10, c.z + 12, 21, 13);
            CellRect rect17 = new CellRect(c.x + 14, c.z + 12, 21, 13);
            CellRect rect18 = new CellRect(c.x - 24, c.z + 33, 11, 7);
            CellRect rect19 = new CellRect(c.x - 34, c.z + 27, 21, 13);
            CellRect rect20 = new CellRect(c.x - 34, c.z + -9, 21, 9);
            CellRect rect21 = new CellRect(c.x - 34, c.z + 1, 21, 9);
            CellRect rect22 = new CellRect(c.x + 14, c.z + -9, 21, 9);
            // rect23 to rect25 are one-cell rows at z c.z-5, c.z+5 and c.z-5. They run across the
            // room blocks rect20 (z c.z-9 to c.z-1), rect21 (z c.z+1 to c.z+9) and rect22,
            // splitting each block into two four-row halves.
            CellRect rect23 = new CellRect(c.x - 34, c.z + -5, 21, 1);
            CellRect rect24 = new CellRect(c.x - 34, c.z + 5, 21, 1);
            CellRect rect25 = new CellRect(c.x + 14, c.z + -5, 21, 1);
            CellRect rect26 = new CellRect(c.x - 20, c.z - 24, 7, 13);
            CellRect rect27 = new CellRect(c.x - 34, c.z + -24, 14, 13);
            CellRect rect28 = new CellRect(c.x - 34, c.z - 39, 21, 13);
            CellRect rect29 = new CellRect(c.x - 34, c.z + 40, 21, 4);
            CellRect rect30 = new CellRect(c.x - 34, c.z - 43, 21, 4);
            CellRect rect31 = new CellRect(c.x + 14, c.z - 43, 21, 4);
            CellRect rect32 = new CellRect(c.x + 14, c.z + 40, 21, 4);
            // rect33 to rect36 are 3 by 4 blocks spaced six cells apart inside rect32, which spans
            // x c.x+14 to c.x+34 and z c.z+40 to c.z+43. rect37 is that rectangle's top row.
            CellRect rect33 = new CellRect(c.x + 14, c.z + 40, 3, 4);
            CellRect rect34 = new CellRect(c.x + 20, c.z + 40, 3, 4);
            CellRect rect35 = new CellRect(c.x + 26, c.z + 40, 3, 4);
            CellRect rect36 = new CellRect(c.x + 32, c.z + 40, 3, 4);
            CellRect rect37 = new CellRect(c.x + 14, c.z + 43, 21, 1);
            CellRect rect38 = new CellRect(c.x + 14, c.z + 27, 21, 13);
            CellRect rect39 = new CellRect(c.x + 14, c.z + 1, 21, 9);
            CellRect rect40 = new CellRect(c.x + 14, c.z - 24, 21, 13);
            // rect41 to rect49 fill rows c.z-23 to c.z-13 across x c.x+15 to c.x+33, the interior
            // of rect40, in the same way rect11 to rect15 fill rect10.
            CellRect rect41 = new CellRect(c.x + 15, c.z - 17, 19, 1);
            CellRect rect42 = new CellRect(c.x + 15, c.z - 18, 19, 1);
            CellRect rect43 = new CellRect(c.x + 15, c.z - 19, 19, 1);
            CellRect rect44 = new CellRect(c.x + 15, c.z - 13, 19, 1);
            CellRect rect45 = new CellRect(c.x + 15, c.z - 23, 19, 1);
            CellRect rect46 = new CellRect(c.x + 15, c.z - 14, 19, 1);
            CellRect rect47 = new CellRect(c.x + 15, c.z - 22, 19, 1);
            CellRect rect48 = new CellRect(c.x + 15, c.z - 16, 19, 2);
            CellRect rect49 = new CellRect(c.x + 15, c.z - 21, 19, 2);
            CellRect rect50 = new CellRect(c.x + 14, c.z - 39, 21, 13);
            CellRect rect51 = new CellRect(c.x - 10, c.z - 31, 21, 7);
            // rect52 to rect59 are 5 by 4 blocks mirrored at x c.x-14 and c.x+10. rect60 to rect63
            // are 4 by 4 blocks at x c.x-37 and c.x+34, straddling the sides of rect70 (x c.x-35
            // to c.x+35).
            CellRect rect52 = new CellRect(c.x - 14, c.z + 9, 5, 4);
            CellRect rect53 = new CellRect(c.x + 10, c.z + 9, 5, 4);
            CellRect rect54 = new CellRect(c.x - 14, c.z - 12, 5, 4);
            CellRect rect55 = new CellRect(c.x + 10, c.z - 12, 5, 4);
            CellRect rect56 = new CellRect(c.x - 14, c.z - 27, 5, 4);
            CellRect rect57 = new CellRect(c.x + 10, c.z - 27, 5, 4);
            CellRect rect58 = new CellRect(c.x - 14, c.z + 24, 5, 4);
            CellRect rect59 = new CellRect(c.x + 10, c.z + 24, 5, 4);
            CellRect rect60 = new CellRect(c.x - 37, c.z + 24, 4, 4);
            CellRect rect61 = new CellRect(c.x + 34, c.z + 24, 4, 4);
            CellRect rect62 = new CellRect(c.x - 37, c.z - 27, 4, 4);
            CellRect rect63 = new CellRect(c.x + 34, c.z - 27, 4, 4);
            // rect64 to rect69 are one-cell-wide, 91-tall strips at x c.x-13, -12, -11 and c.x+11,
            // +12, +13. They run from z c.z-45 to c.z+45.
            CellRect rect64 = new CellRect(c.x - 13, c.z - 45, 1, 91);
            CellRect rect65 = new CellRect(c.x - 12, c.z - 45, 1, 91);
            CellRect rect66 = new CellRect(c.x - 11, c.z - 45, 1, 91);
            CellRect rect67 = new CellRect(c.x + 13, c.z - 45, 1, 91);
            CellRect rect68 = new CellRect(c.x + 12, c.z - 45, 1, 91);
            CellRect rect69 = new CellRect(c.x + 11, c.z - 45, 1, 91);
            // rect70 to rect72 are nested outlines one and two cells apart. rect72 spans x c.x-38
            // to c.x+38 and z c.z-47 to c.z+47, and it is also the area used by the pawn group and
            // the water facility.
            CellRect rect70 = new CellRect(c.x - 35, c.z - 44, 71, 89);
            CellRect rect71 = new CellRect(c.x - 36, c.z - 45, 73, 91);
            CellRect rect72 = new CellRect(c.x - 38, c.z - 47, 77, 95);
            // rect73 to rect76 are 69-wide, two-row bands starting at z c.z+25, c.z+10, c.z-11 and
            // c.z-26, spanning x c.x-34 to c.x+34. rect77 and rect78 are single rows at z = c.z on
            // either side of the centre.
            CellRect rect73 = new CellRect(c.x - 34, c.z + 25, 69, 2);
            CellRect rect74 = new CellRect(c.x - 34, c.z + 10, 69, 2);
            CellRect rect75 = new CellRect(c.x - 34, c.z - 11, 69, 2);
            CellRect rect76 = new CellRect(c.x - 34, c.z - 26, 69, 2);
            CellRect rect77 = new CellRect(c.x - 34, c.z, 21, 1);
            CellRect rect78 = new CellRect(c.x + 14, c.z, 21, 1);
            CellRect rect79 = new CellRect(c.x - 10, c.z + 27, 21, 17);
            CellRect rect80 = new CellRect(c.x - 10, c.z - 43, 21, 17);
            // rect81 fits between rect71 and rect72 and carries the granite outer wall. rect82 and
            // rect83 (99 by 117 and 107 by 125, both centred on c) reach beyond the main
            // rectangle.
            CellRect rect81 = new CellRect(c.x - 37, c.z - 46, 75, 93);
            CellRect rect82 = new CellRect(c.x - 49, c.z - 58, 99, 117);
            CellRect rect83 = new CellRect(c.x - 53, c.z - 62, 107, 125);
            // rect84 and rect85 are 24-wide side strips covering x c.x+12 to c.x+35 and c.x-35 to
            // c.x-12.
            CellRect rect84 = new CellRect(c.x + 12, c.z - 44, 24, 89);
            CellRect rect85 = new CellRect(c.x - 35, c.z - 44, 24, 89);
            // rect86 spans x c.x+39 to c.x+53, so part of it lies east of the cleared main
            // rectangle, which ends at c.x+45.
            CellRect rect86 = new CellRect(c.x + 39, c.z - 35, 15, 5);
            // Uses the map's owner unless it has none or is the player; otherwise a random enemy
            // faction becomes the settlement's owner.
            Faction faction = ((map.ParentFaction != null && map.ParentFaction != Faction.OfPlayer) ? map.ParentFaction : Find.FactionManager.RandomEnemyFaction());
            // ClipInsideMap changes rect in place. The cleared area, the defence symbols and every
            // later use of resolveParams.rect therefore see the clipped version. The other
            // rectangles are never clipped, which is why the conduit loops check InBounds for each
            // cell.
            rect.ClipInsideMap(map);
            // Must be set before any push and before TrySpawnPowerConduit, which reads the map
            // from here rather than taking it as a parameter.
            BaseGen.globalSettings.map = map;
            // ResolveParams is a struct, as the default initialiser shows. Each "parmsN =
            // resolveParams" below is an independent copy, and Push stores the value as it is at
            // that moment, so later edits to a copy never reach symbols already pushed.
            ResolveParams resolveParams = default(ResolveParams);
            resolveParams.rect = rect;
            resolveParams.faction = faction;
            resolveParams.settlementDontGeneratePawns = false;
            // Symbols come off the stack in reverse order when BaseGen.Generate runs. This first
            // push therefore resolves last, after every room and stockpile pushed below.
            BaseGen.symbolStack.Push("outdoorLighting", resolveParams);
            if (faction.def.techLevel >= TechLevel.Industrial)
            {
                // There is a 75% chance of any poppers, at one per 400 cells. Unclipped, 91 × 109
                // = 9919 cells gives 24.8, which RoundRandom turns into 25 about four times in
                // five and 24 otherwise.
                int firefoamCount = ((Rand.Chance(0.75f)) ? GenMath.RoundRandom(resolveParams.rect.Area / 400f) : 0);
                for (int i = 0; i < firefoamCount; i++)
                {
                    ResolveParams parms2 = resolveParams;
                    parms2.faction = faction;
                    BaseGen.symbolStack.Push("firefoamPopper", parms2);
                }
            }
            // Pushed before all room symbols, so it resolves after them and acts on the layout
            // they produce.
            BaseGen.symbolStack.Push("ensureCanReachMapEdge", resolveParams);
            if (ModsConfig.IsActive("Ludeon.RimWorld.Biotech"))
            {
                ResolveParams parms3 = resolveParams;
                 // Rand.Range(1, 1) yields 1, so with Biotech active the unpollute symbol gets the
                 // main rectangle grown by one cell on each side, with edgeUnpolluteChance set to
                 // 0.5.
                 parms3.rect = resolveParams.rect.ExpandedBy(Rand.Range(1, 1));
                 parms3.edgeUnpolluteChance = 0.5f;
                BaseGen.symbolStack.Push("unpollute", parms3);
            }
            ResolveParams parms4 = resolveParams;
            parms4.rect = rect2;
            // The symbol for rect2 is pushed before the one for rect3, so rect3's resolves first
            // and rect2's after it.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementStorageInner", parms4);
            ResolveParams parms5 = resolveParams;
            parms5.rect = rect3;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementStorage", parms5);
            ResolveParams parms6 = resolveParams;
            parms6.rect = rect4;
            // Each of the four ring pieces gets paving and a roof. These same copies are reused
            // near the end with a stockpile maker added.
            parms6.floorDef = TerrainDef.Named("PavedTile");
            BaseGen.symbolStack.Push("floor", parms6);
            BaseGen.symbolStack.Push("roof", parms6);
            ResolveParams parms7 = resolveParams;
            parms7.rect = rect5;
            parms7.floorDef = TerrainDef.Named("PavedTile");
            BaseGen.symbolStack.Push("floor", parms7);
            BaseGen.symbolStack.Push("roof", parms7);
            ResolveParams parms8 = resolveParams;
            parms8.rect = rect6;
            parms8.floorDef = TerrainDef.Named("PavedTile");
            BaseGen.symbolStack.Push("floor", parms8);
            BaseGen.symbolStack.Push("roof", parms8);
            ResolveParams parms9 = resolveParams;
            parms9.rect = rect7;
            parms9.floorDef = TerrainDef.Named("PavedTile");
            BaseGen.symbolStack.Push("floor", parms9);
            BaseGen.symbolStack.Push("roof", parms9);
            ResolveParams parms10 = resolveParams;
            parms10.rect = rect23;
            // Marble walls across the three room blocks; each copy changes only rect and
            // wallStuff.
            parms10.wallStuff = ThingDef.Named("BlocksMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", parms10);
            ResolveParams parms11 = resolveParams;
            parms11.rect = rect24;
            parms11.wallStuff = ThingDef.Named("BlocksMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", parms11);
            ResolveParams parms12 = resolveParams;
            parms12.rect = rect25;
            parms12.wallStuff = ThingDef.Named("BlocksMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", parms12);
            ResolveParams parms13 = resolveParams;
            // Each strip draws its own random carpet from all terrain defs flagged IsCarpet, so
            // neighbouring strips can come out in different carpets.
            parms13.floorDef = DefDatabase<TerrainDef>.AllDefsListForReading.Where( x => x.IsCarpet).RandomElement();
            parms13.rect = rect11;
            BaseGen.symbolStack.Push("floor", parms13);
            ResolveParams parms14 = resolveParams;
            parms14.floorDef = DefDatabase<TerrainDef>.AllDefsListForReading.Where( x => x.IsCarpet).RandomElement();
            parms14.rect = rect12;
            BaseGen.symbolStack.Push("floor", parms14);
            ResolveParams parms15 = resolveParams;
            parms15.floorDef = DefDatabase<TerrainDef>.AllDefsListForReading.Where( x => x.IsCarpet).RandomElement();
            parms15.rect = rect13;
            BaseGen.symbolStack.Push("floor", parms15);
            ResolveParams parms16 = resolveParams;
            parms16.floorDef = DefDatabase<TerrainDef>.AllDefsListForReading.Where( x => x.IsCarpet).RandomElement();
            parms16.rect = rect14;
            BaseGen.symbolStack.Push("floor", parms16);
            ResolveParams parms17 = resolveParams;
            parms17.rect = rect15;
            parms17.floorDef = DefDatabase<TerrainDef>.AllDefsListForReading.Where( x => x.IsCarpet).RandomElement();
            BaseGen.symbolStack.Push("floor", parms17);
            ResolveParams parms18 = resolveParams;
            // All nine road rows get marble tile as floorDef. Read from z c.z-23 up to c.z-13, the
            // colours run green, white, black, black, green, white, green, black, black, white,
            // green, which is symmetric about row c.z-18.
            parms18.rect = rect41;
            parms18.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", parms18);
            ResolveParams parms19 = resolveParams;
            parms19.rect = rect42;
            parms19.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadWhite", parms19);
            ResolveParams parms20 = resolveParams;
            parms20.rect = rect43;
            parms20.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", parms20);
            ResolveParams parms21 = resolveParams;
            parms21.rect = rect44;
            parms21.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", parms21);
            ResolveParams parms22 = resolveParams;
            parms22.rect = rect45;
            parms22.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", parms22);
            ResolveParams parms23 = resolveParams;
            parms23.rect = rect46;
            parms23.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadWhite", parms23);
            ResolveParams parms24 = resolveParams;
            parms24.rect = rect47;
            parms24.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadWhite", parms24);
            ResolveParams parms25 = resolveParams;
            parms25.rect = rect48;
            parms25.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", parms25);
            ResolveParams parms26 = resolveParams;
            parms26.rect = rect49;
            parms26.floorDef = TerrainDef.Named("TileMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", parms26);
            ResolveParams parms27 = resolveParams;
            parms27.rect = rect70;
            parms27.floorDef = TerrainDef.Named("Concrete");
            // Three concrete edge outlines, one and two cells apart, around the whole compound.
            BaseGen.symbolStack.Push("edgeFloor", parms27);
            ResolveParams parms28 = resolveParams;
            parms28.rect = rect71;
            parms28.floorDef = TerrainDef.Named("Concrete");
            BaseGen.symbolStack.Push("edgeFloor", parms28);
            ResolveParams parms29 = resolveParams;
            parms29.rect = rect72;
            parms29.floorDef = TerrainDef.Named("Concrete");
            BaseGen.symbolStack.Push("edgeFloor", parms29);
            ResolveParams parms30 = resolveParams;
            parms30.rect = rect64;
            parms30.floorDef = TerrainDef.Named("FlagstoneSlate");
            // On each side the vertical strips run green, white, green, with flagstone as
            // floorDef.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", parms30);
            ResolveParams parms31 = resolveParams;
            parms31.rect = rect65;
            parms31.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadWhite", parms31);
            ResolveParams parms32 = resolveParams;
            parms32.rect = rect66;
            parms32.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", parms32);
            ResolveParams parms33 = resolveParams;
            parms33.rect = rect67;
            parms33.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", parms33);
            ResolveParams parms34 = resolveParams;
            parms34.rect = rect68;
            parms34.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadWhite", parms34);
            ResolveParams parms35 = resolveParams;
            parms35.rect = rect69;
            parms35.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadGreen", parms35);
            ResolveParams parms36 = resolveParams;
            parms36.rect = rect73;
            // The four horizontal bands and the two centre rows at z = c.z all use the black road
            // symbol.
            parms36.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", parms36);
            ResolveParams parms37 = resolveParams;
            parms37.rect = rect74;
            parms37.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", parms37);
            ResolveParams parms38 = resolveParams;
            parms38.rect = rect75;
            parms38.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", parms38);
            ResolveParams parms39 = resolveParams;
            parms39.rect = rect76;
            parms39.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", parms39);
            ResolveParams parms40 = resolveParams;
            parms40.rect = rect77;
            parms40.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", parms40);
            ResolveParams parms41 = resolveParams;
            parms41.rect = rect78;
            parms41.floorDef = TerrainDef.Named("FlagstoneSlate");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoadBlack", parms41);
            ResolveParams parms42 = resolveParams;
            parms42.rect = rect80;
            parms42.floorDef = TerrainDef.Named("PavedTile");
            BaseGen.symbolStack.Push("floor", parms42);
            ResolveParams parms43 = resolveParams;
            parms43.rect = rect79;
            parms43.floorDef = TerrainDef.Named("PavedTile");
            // Both symbols share parms43, so rect79 gets crops and a paved edge. edgeFloor is
            // pushed second and therefore resolves before cultivatedPlants.
            BaseGen.symbolStack.Push("cultivatedPlants", parms43);
            BaseGen.symbolStack.Push("edgeFloor", parms43);
            ResolveParams parms44 = resolveParams;
            parms44.rect = rect81;
            parms44.floorDef = TerrainDef.Named("Concrete");
            BaseGen.symbolStack.Push("edgeFloor", parms44);
            // edgeFloor was pushed before wallStuff was set. Because Push keeps a copy, that
            // symbol never sees granite, while the wall symbol pushed next gets both the concrete
            // floorDef and granite.
            parms44.wallStuff = ThingDef.Named("BlocksGranite");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", parms44);
            ResolveParams parms45 = resolveParams;
            parms45.rect = rect80;
            // Shuttles share rect80 with the paved floor of parms42, but take a fresh copy with no
            // floorDef.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementShuttles", parms45);
            ResolveParams parms46 = resolveParams;
            parms46.rect = rect;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementDefence", parms46);
            ResolveParams parms47 = resolveParams;
            // resolveParams.rect is the clipped rect, so the defence and sandbag-defence symbols
            // cover the same area.
            parms47.rect = resolveParams.rect;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementDefenceSandbags", parms47);
            ResolveParams parms48 = resolveParams;
            // The IED symbol runs twice, on the two outlines that extend furthest beyond the main
            // rectangle.
            parms48.rect = rect82;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementDefenceIED", parms48);
            ResolveParams parms49 = resolveParams;
            parms49.rect = rect83;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementDefenceIED", parms49);
            ResolveParams parms50 = resolveParams;
            parms50.rect = rect84;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementOutdoorLamps", parms50);
            ResolveParams parms51 = resolveParams;
            parms51.rect = rect85;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementOutdoorLamps", parms51);
            // parms52 to parms59 are never pushed for sandbags. They serve the plumbing symbols
            // and conduit rings further down, while parms60 to parms67 are the copies pushed for
            // sandbags on the same rectangles.
            ResolveParams parms52 = resolveParams;
            parms52.rect = rect52;
            ResolveParams parms53 = resolveParams;
            parms53.rect = rect53;
            ResolveParams parms54 = resolveParams;
            parms54.rect = rect54;
            ResolveParams parms55 = resolveParams;
            parms55.rect = rect55;
            ResolveParams parms56 = resolveParams;
            parms56.rect = rect56;
            ResolveParams parms57 = resolveParams;
            parms57.rect = rect57;
            ResolveParams parms58 = resolveParams;
            parms58.rect = rect58;
            ResolveParams parms59 = resolveParams;
            parms59.rect = rect59;
            ResolveParams parms60 = resolveParams;
            parms60.rect = rect52;
            BaseGen.symbolStack.Push("edgeSandbags", parms60);
            ResolveParams parms61 = resolveParams;
            parms61.rect = rect53;
            BaseGen.symbolStack.Push("edgeSandbags", parms61);
            ResolveParams parms62 = resolveParams;
            parms62.rect = rect54;
            BaseGen.symbolStack.Push("edgeSandbags", parms62);
            ResolveParams parms63 = resolveParams;
            parms63.rect = rect55;
            BaseGen.symbolStack.Push("edgeSandbags", parms63);
            ResolveParams parms64 = resolveParams;
            parms64.rect = rect56;
            BaseGen.symbolStack.Push("edgeSandbags", parms64);
            ResolveParams parms65 = resolveParams;
            parms65.rect = rect57;
            BaseGen.symbolStack.Push("edgeSandbags", parms65);
            ResolveParams parms66 = resolveParams;
            parms66.rect = rect58;
            BaseGen.symbolStack.Push("edgeSandbags", parms66);
            ResolveParams parms67 = resolveParams;
            parms67.rect = rect59;
            BaseGen.symbolStack.Push("edgeSandbags", parms67);
            ResolveParams parms68 = resolveParams;
            parms68.rect = rect60;
            BaseGen.symbolStack.Push("edgeSandbags", parms68);
            ResolveParams parms69 = resolveParams;
            parms69.rect = rect61;
            BaseGen.symbolStack.Push("edgeSandbags", parms69);
            ResolveParams parms70 = resolveParams;
            parms70.rect = rect62;
            BaseGen.symbolStack.Push("edgeSandbags", parms70);
            ResolveParams parms71 = resolveParams;
            parms71.rect = rect63;
            BaseGen.symbolStack.Push("edgeSandbags", parms71);
            ResolveParams parms72 = resolveParams;
            parms72.rect = rect18;
            // Each building symbol gets its own rectangle. Several of these copies are reused
            // later for plumbing, stockpiles and conduit rings, so their rect values must stay
            // unchanged until then.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementJailHallway", parms72);
            ResolveParams parms73 = resolveParams;
            parms73.rect = rect19;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementJail", parms73);
            ResolveParams parms74 = resolveParams;
            parms74.rect = rect8;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementHospital", parms74);
            ResolveParams parms75 = resolveParams;
            parms75.rect = rect9;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementHospitalJail", parms75);
            ResolveParams parms76 = resolveParams;
            parms76.rect = rect10;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRecreation", parms76);
            ResolveParams parms77 = resolveParams;
            parms77.rect = rect16;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementWorkshopMain", parms77);
            ResolveParams parms78 = resolveParams;
            parms78.rect = rect17;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementWorkshopSec", parms78);
            ResolveParams parms79 = resolveParams;
            parms79.rect = rect20;
            // The three room blocks share one symbol. rect20 and rect21 sit west of the centre,
            // one above the other, and rect22 mirrors rect20 to the east.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoomBlock", parms79);
            ResolveParams parms80 = resolveParams;
            parms80.rect = rect21;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoomBlock", parms80);
            ResolveParams parms81 = resolveParams;
            parms81.rect = rect22;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementRoomBlock", parms81);
            ResolveParams parms82 = resolveParams;
            parms82.rect = rect26;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementKitchen", parms82);
            ResolveParams parms83 = resolveParams;
            parms83.rect = rect27;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementKitchenStorage", parms83);
            ResolveParams parms84 = resolveParams;
            parms84.rect = rect28;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementHydroponics", parms84);
            ResolveParams parms85 = resolveParams;
            parms85.rect = rect29;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementPowerPlantSolar", parms85);
            ResolveParams parms86 = resolveParams;
            parms86.rect = rect30;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementPowerPlantFuel", parms86);
            ResolveParams parms87 = resolveParams;
            parms87.rect = rect31;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementPowerPlantMisc", parms87);
            ResolveParams parms88 = resolveParams;
            parms88.rect = rect32;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementScanners", parms88);
            ResolveParams parms89 = resolveParams;
            parms89.rect = rect33;
            // Roofs only the four 3 by 4 blocks and the top row of rect32, leaving the rest of the
            // scanner area open.
            BaseGen.symbolStack.Push("roof", parms89);
            ResolveParams parms90 = resolveParams;
            parms90.rect = rect34;
            BaseGen.symbolStack.Push("roof", parms90);
            ResolveParams parms91 = resolveParams;
            parms91.rect = rect35;
            BaseGen.symbolStack.Push("roof", parms91);
            ResolveParams parms92 = resolveParams;
            parms92.rect = rect36;
            BaseGen.symbolStack.Push("roof", parms92);
            ResolveParams parms93 = resolveParams;
            parms93.rect = rect37;
            BaseGen.symbolStack.Push("roof", parms93);
            ResolveParams parms94 = resolveParams;
            parms94.rect = rect38;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementLab", parms94);
            ResolveParams parms95 = resolveParams;
            parms95.rect = rect39;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementExtra1", parms95);
            ResolveParams parms96 = resolveParams;
            parms96.rect = rect40;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementBathroom", parms96);
            ResolveParams parms97 = resolveParams;
            parms97.rect = rect50;
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementGarage", parms97);
            ResolveParams parms98 = resolveParams;
            parms98.rect = rect51;
            // rect51 (z c.z-31 to c.z-25) gets only a roof, and its lower rows overlap the top of
            // rect80 (z c.z-43 to c.z-27).
            BaseGen.symbolStack.Push("roof", parms98);
            // Dubs Bad Hygiene is detected by package id or by display name. The water facility
            // covers rect72, and plumbing is pushed once for each of 27 room rectangles by reusing
            // their existing copies. Being pushed after the rooms, these resolve before them.
            if (ModsConfig.IsActive("Dubwise.DubsBadHygiene") || ModLister.HasActiveModWithName("Dubs Bad Hygiene"))
            {
                ResolveParams parms99 = resolveParams;
                parms99.rect = rect72;
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementWaterFacility", parms99);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms5);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms73);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms74);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms75);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms76);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms77);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms78);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms79);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms80);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms81);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms82);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms83);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms84);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms94);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms95);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms96);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms97);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms42);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms43);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms52);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms53);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms54);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms55);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms56);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms57);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms58);
                BaseGen.symbolStack.Push("symbolResolverKurinSettlementPlumbing", parms59);
            }
            // With Vanilla Vehicles Expanded active, rect86 gets a concrete pad; without it, that
            // area gets no symbol.
            if (ModsConfig.IsActive("OskarPotocki.VanillaVehiclesExpanded") || ModLister.HasActiveModWithName("Vanilla Vehicles Expanded"))
            {
                ResolveParams parms100 = resolveParams;
                parms100.rect = rect86;
                parms100.floorDef = TerrainDef.Named("Concrete");
                BaseGen.symbolStack.Push("floor", parms100);
            }
            // Stockpile settings are added to copies that were already pushed for their rooms.
            // Since those earlier pushes stored their own values, only these new stockpile pushes
            // carry the maker def and market value. parms74 sets no market value.
            parms74.thingSetMakerDef = KurinDefOf.KurinSettlement_MedicalStockpile;
            BaseGen.symbolStack.Push("stockpile", parms74);
            parms83.thingSetMakerDef = KurinDefOf.KurinSettlement_FoodStockpile;
            parms83.stockpileMarketValue = 10000f;
            BaseGen.symbolStack.Push("stockpile", parms83);
            // Each ring piece around the inner store gets one stockpile kind: apparel and weapons
            // at 5000, resources and exotic goods at 10000. These copies still hold PavedTile as
            // floorDef from their earlier floor push.
            parms6.thingSetMakerDef = KurinDefOf.KurinSettlement_ApparelStockpile;
            parms6.stockpileMarketValue = 5000f;
            BaseGen.symbolStack.Push("stockpile", parms6);
            parms7.thingSetMakerDef = KurinDefOf.KurinSettlement_WeaponStockpile;
            parms7.stockpileMarketValue = 5000f;
            BaseGen.symbolStack.Push("stockpile", parms7);
            parms8.thingSetMakerDef = KurinDefOf.KurinSettlement_ResourceStockpile;
            parms8.stockpileMarketValue = 10000f;
            BaseGen.symbolStack.Push("stockpile", parms8);
            parms9.thingSetMakerDef = KurinDefOf.KurinSettlement_ExoticStockpile;
            parms9.stockpileMarketValue = 10000f;
            BaseGen.symbolStack.Push("stockpile", parms9);
            // The lord is created now, before any pawn exists, and stored in
            // resolveParams.settlementLord. Copies made earlier do not carry it; only parms101
            // below does. attackWhenPlayerBecameEnemy is nullable, and null counts as false here.
            // The lord defends the centre cell of the clipped rect.
            Lord lord = (resolveParams.settlementLord = LordMaker.MakeNewLord(faction, new LordJob_DefendKurinSettlement(faction, resolveParams.rect.CenterCell, resolveParams.attackWhenPlayerBecameEnemy == true), map));
            TraverseParms traverseParms = TraverseParms.For(TraverseMode.PassDoors);
            ResolveParams parms101 = resolveParams;
            parms101.rect = rect72;
            parms101.faction = resolveParams.faction;
            parms101.singlePawnLord = lord;
            // resolveParams starts from default and these fields are never set on it, so the
            // Settlement group kind and the map-edge predicate are the values that take effect.
            parms101.pawnGroupKindDef = resolveParams.pawnGroupKindDef ?? PawnGroupKindDefOf.Settlement;
            // Pawns may be placed only on cells from which a path through doors reaches the map
            // edge.
            parms101.singlePawnSpawnCellExtraPredicate = resolveParams.singlePawnSpawnCellExtraPredicate ?? ((IntVec3 x) => map.reachability.CanReachMapEdge(x, traverseParms));
            // For the same reason this branch is taken. The new maker gets the map tile, the
            // faction, a random 8150 to 10600 points and inhabitants = true, with the seed copied
            // from settlementPawnGroupSeed, which is not set here.
            if (parms101.pawnGroupMakerParams == null)
            {
                parms101.pawnGroupMakerParams = new PawnGroupMakerParms();
                parms101.pawnGroupMakerParams.tile = map.Tile;
                parms101.pawnGroupMakerParams.faction = resolveParams.faction;
                parms101.pawnGroupMakerParams.points = DefaultPawnsPoints.RandomInRange;
                parms101.pawnGroupMakerParams.inhabitants = true;
                parms101.pawnGroupMakerParams.seed = resolveParams.settlementPawnGroupSeed;
            }
            // This is the last push, so the pawn group is the first symbol resolved when Generate
            // runs.
            BaseGen.symbolStack.Push("pawnGroup", parms101);
            // Clearing runs now, before Generate, so it removes only what the map already had in
            // rect. Things whose def is not destroyable stay in place, and every roof in rect is
            // removed.
            foreach (IntVec3 item in rect)
            {
                tmpThingsToDestroy.Clear();
                tmpThingsToDestroy.AddRange(item.GetThingList(map));
                for (int j = 0; j < tmpThingsToDestroy.Count; j++)
                {
                    if (tmpThingsToDestroy[j].def.destroyable)
                    {
                        tmpThingsToDestroy[j].Destroy();
                    }
                }
                BaseGen.globalSettings.map.roofGrid.SetRoof(item, null);
            }
            // Cells whose terrain cannot carry heavy buildings get the moisture pump's effect,
            // along with eight random nearby cells each. Cells that already allow heavy building
            // are left as they are.
            foreach (IntVec3 item2 in rect)
            {
                if (!map.terrainGrid.TerrainAt(item2).affordances.Contains(TerrainAffordanceDefOf.Heavy))
                {
                    CompTerrainPumpDry.AffectCell(map, item2);
                    for (int k = 0; k < 8; k++)
                    {
                        // Scaling a random point inside the unit circle by 3 gives an offset of up
                        // to three cells from the cell centre. An offset that lands outside the
                        // map is skipped.
                        Vector3 v = Rand.InsideUnitCircleVec3 * 3f;
                        IntVec3 near = IntVec3.FromVector3(item2.ToVector3Shifted() + v);
                        if (near.InBounds(map))
                        {
                            CompTerrainPumpDry.AffectCell(map, near);
                        }
                    }
                }
            }
            // The clearing pass destroys only destroyable things; steam geysers found in rect are
            // removed here with DeSpawn instead.
            foreach (IntVec3 item3 in rect)
            {
                Building_SteamGeyser firstThing = item3.GetFirstThing<Building_SteamGeyser>(map);
                if (firstThing != null)
                {
                    firstThing.DeSpawn();
                }
            }
            // Roofs the edge rings of rect3 and rect2 right away, skipping cells already roofed.
            // The clearing pass has just removed roofs inside rect, so these roofs exist before
            // any symbol runs.
            RoofGrid roofGrid = BaseGen.globalSettings.map.roofGrid;
            RoofDef roofConstructed = RoofDefOf.RoofConstructed;
            foreach (IntVec3 edgeCell in parms5.rect.EdgeCells)
            {
                if (!roofGrid.Roofed(edgeCell))
                {
                    roofGrid.SetRoof(edgeCell, roofConstructed);
                }
            }
            foreach (IntVec3 edgeCell2 in parms4.rect.EdgeCells)
            {
                if (!roofGrid.Roofed(edgeCell2))
                {
                    roofGrid.SetRoof(edgeCell2, roofConstructed);
                }
            }
            // Strips the top terrain layer from every cell of rect before Generate lays the new
            // floors.
            foreach (IntVec3 item4 in rect)
            {
                map.terrainGrid.RemoveTopLayer(item4);
            }
            // Conduits are laid along the edge ring of each room rectangle before Generate builds
            // anything. These rectangles were never clipped, so each edge cell is checked against
            // the map first.
            foreach (IntVec3 edgeCell3 in parms5.rect.EdgeCells)
            {
                if (edgeCell3.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell3, parms5);
                }
            }
            foreach (IntVec3 edgeCell4 in parms4.rect.EdgeCells)
            {
                if (edgeCell4.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell4, parms4);
                }
            }
            foreach (IntVec3 edgeCell5 in parms76.rect.EdgeCells)
            {
                if (edgeCell5.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell5, parms76);
                }
            }
            foreach (IntVec3 edgeCell6 in parms77.rect.EdgeCells)
            {
                if (edgeCell6.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell6, parms77);
                }
            }
            foreach (IntVec3 edgeCell7 in parms78.rect.EdgeCells)
            {
                if (edgeCell7.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell7, parms78);
                }
            }
            foreach (IntVec3 edgeCell8 in parms79.rect.EdgeCells)
            {
                if (edgeCell8.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell8, parms79);
                }
            }
            foreach (IntVec3 edgeCell9 in parms80.rect.EdgeCells)
            {
                if (edgeCell9.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell9, parms80);
                }
            }
            foreach (IntVec3 edgeCell10 in parms81.rect.EdgeCells)
            {
                if (edgeCell10.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell10, parms81);
                }
            }
            foreach (IntVec3 edgeCell11 in parms82.rect.EdgeCells)
            {
                if (edgeCell11.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell11, parms82);
                }
            }
            foreach (IntVec3 edgeCell12 in parms83.rect.EdgeCells)
            {
                if (edgeCell12.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell12, parms83);
                }
            }
            foreach (IntVec3 edgeCell13 in parms84.rect.EdgeCells)
            {
                if (edgeCell13.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell13, parms84);
                }
            }
            foreach (IntVec3 edgeCell14 in parms74.rect.EdgeCells)
            {
                if (edgeCell14.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell14, parms74);
                }
            }
            // rect8 (parms74) and rect9 share the column x = c.x-24. This second ring finds the
            // conduit already placed there, and TrySpawnPowerConduit skips that cell.
            foreach (IntVec3 edgeCell15 in parms75.rect.EdgeCells)
            {
                if (edgeCell15.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell15, parms75);
                }
            }
            foreach (IntVec3 edgeCell16 in parms73.rect.EdgeCells)
            {
                if (edgeCell16.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell16, parms73);
                }
            }
            foreach (IntVec3 edgeCell17 in parms94.rect.EdgeCells)
            {
                if (edgeCell17.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell17, parms94);
                }
            }
            foreach (IntVec3 edgeCell18 in parms95.rect.EdgeCells)
            {
                if (edgeCell18.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell18, parms95);
                }
            }
            foreach (IntVec3 edgeCell19 in parms96.rect.EdgeCells)
            {
                if (edgeCell19.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell19, parms96);
                }
            }
            foreach (IntVec3 edgeCell20 in parms42.rect.EdgeCells)
            {
                if (edgeCell20.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell20, parms42);
                }
            }
            foreach (IntVec3 edgeCell21 in parms43.rect.EdgeCells)
            {
                if (edgeCell21.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell21, parms43);
                }
            }
            foreach (IntVec3 edgeCell22 in parms97.rect.EdgeCells)
            {
                if (edgeCell22.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell22, parms97);
                }
            }
            // parms44 holds rect81, so this ring follows the same outline as the granite outer
            // wall around the whole compound.
            foreach (IntVec3 edgeCell23 in parms44.rect.EdgeCells)
            {
                if (edgeCell23.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell23, parms44);
                }
            }
            // The small blocks get conduit rings from parms52 to parms59, which hold the same
            // rectangles as the sandbag copies.
            foreach (IntVec3 edgeCell24 in parms52.rect.EdgeCells)
            {
                if (edgeCell24.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell24, parms52);
                }
            }
            foreach (IntVec3 edgeCell25 in parms53.rect.EdgeCells)
            {
                if (edgeCell25.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell25, parms53);
                }
            }
            foreach (IntVec3 edgeCell26 in parms54.rect.EdgeCells)
            {
                if (edgeCell26.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell26, parms54);
                }
            }
            foreach (IntVec3 edgeCell27 in parms55.rect.EdgeCells)
            {
                if (edgeCell27.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell27, parms55);
                }
            }
            foreach (IntVec3 edgeCell28 in parms56.rect.EdgeCells)
            {
                if (edgeCell28.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell28, parms56);
                }
            }
            foreach (IntVec3 edgeCell29 in parms57.rect.EdgeCells)
            {
                if (edgeCell29.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell29, parms57);
                }
            }
            foreach (IntVec3 edgeCell30 in parms58.rect.EdgeCells)
            {
                if (edgeCell30.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell30, parms58);
                }
            }
            foreach (IntVec3 edgeCell31 in parms59.rect.EdgeCells)
            {
                if (edgeCell31.InBounds(BaseGen.globalSettings.map))
                {
                    TrySpawnPowerConduit(edgeCell31, parms59);
                }
            }
            // Resolves every pushed symbol, last pushed first, on BaseGen.globalSettings.map.
            BaseGen.Generate();
        }

        /// <summary>
        /// Spawns one power conduit owned by rp.faction at c. It returns null without spawning if
        /// the cell holds a thing that is not destroyable or already holds a power transmitter. The
        /// transmitter check keeps overlapping edge rings from putting two conduits on one cell.
        /// </summary>
        private Thing TrySpawnPowerConduit(IntVec3 c, ResolveParams rp)
        {
            Map map = BaseGen.globalSettings.map;
            List<Thing> thingList = c.GetThingList(map);
            for (int i = 0; i < thingList.Count; i++)
            {
                if (!thingList[i].def.destroyable)
                {
                    return null;
                }
                if (thingList[i].HasComp<CompPowerTransmitter>())
                {
                    return null;
                }
            }
            Thing thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit);
            thing.SetFaction(rp.faction);
            return GenSpawn.Spawn(thing, c, map);
        }
    }
}
