/*
 * Lays out a furnished prison block on a settlement map, placing every object at a fixed offset
 * from the centre cell of the resolve rectangle. Resolve first builds a table of 52
 * SpawnDescriptor entries: doors, marble walls, a ring of dining chairs around a table, two rows
 * of beds, a nutrient paste setup and lamps. It then pushes floor, roof and wall symbols onto the
 * BaseGen symbol stack, which runs them after Resolve returns. Next it spawns temperature-control
 * buildings chosen from the outdoor temperature and the faction's tech level. Finally it spawns
 * each descriptor under the resolve faction, marking beds for prisoners, and adds extra fixtures
 * when certain mods are detected as active.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement
{
    /// <summary>
    /// Symbol resolver for the jail room. Every object it places directly is positioned by a
    /// hard-coded offset from rp.rect.CenterCell, so the layout has a fixed shape and size whatever
    /// rectangle it is given. The offsets span x from -9 to +10 and z from -6 to +5 around the
    /// centre. Only rp.rect and rp.faction are read from the incoming parameters. rp is also copied
    /// and forwarded to the pushed symbols.
    /// </summary>
    public class SymbolResolver_KurinSettlementJail : SymbolResolver
    {
        /// <summary>
        /// Runs when BaseGen pops this resolver's symbol. The work happens in a set order: build
        /// the descriptor table, queue the follow-up symbols, spawn the climate buildings, spawn
        /// the descriptors, then spawn the optional mod fixtures. Each Thing is created up front
        /// and spawned later in the method. A call therefore creates a fresh set of Things, and
        /// each one is spawned exactly once.
        /// </summary>
        public override void Resolve(ResolveParams rp)
        {
            // The array length must match the 52 entries filled below, indices 0 through 51. A
            // shorter array throws IndexOutOfRangeException at the first index past its end. A
            // longer one leaves default entries whose thing is null, and the spawn loop would then
            // fail on thing.SetFaction.
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] descriptors = new SymbolResolver_KurinSettlementJail.SpawnDescriptor[52];
            // spawnDescriptors and every later arrayN local refer to this same array, so all 52
            // assignments below fill one table.
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] spawnDescriptors = descriptors;
            int num = 0;
            // SpawnDescriptor is a struct, so storing it into the array copies it. Reusing the
            // spawnDescriptor local for the next entry therefore leaves earlier slots unchanged.
            // The Thing inside each entry, however, is a separate reference made by its own
            // MakeThing call.
            SymbolResolver_KurinSettlementJail.SpawnDescriptor spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(10, 0, 1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            };
            // Entries 0 to 2 are wooden doors, all rotated East, at offsets (10,1), (0,5) and
            // (-8,-6).
            spawnDescriptors[num] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array = spawnDescriptors;
            int num2 = 1;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(0, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            };
            array[num2] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array2 = spawnDescriptors;
            int num3 = 2;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, -6),
                thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            };
            array2[num3] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array3 = spawnDescriptors;
            int num4 = 3;
            // Entries 3 to 13 are eleven marble walls. Along x = -9 and x = -8 they sit at even z
            // values 0, 2 and 4. When the hygiene fixtures are added later, they fill the odd z
            // cells between these walls. Four more walls form a column at x = 0, at z = -1, -2, -4
            // and -5, and one stands at (-9,-5).
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-9, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            };
            array3[num4] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array4 = spawnDescriptors;
            int num5 = 4;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            };
            array4[num5] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array5 = spawnDescriptors;
            int num6 = 5;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-9, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            };
            array5[num6] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array6 = spawnDescriptors;
            int num7 = 6;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            };
            array6[num7] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array7 = spawnDescriptors;
            int num8 = 7;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-9, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            };
            array7[num8] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array8 = spawnDescriptors;
            int num9 = 8;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            };
            array8[num9] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array9 = spawnDescriptors;
            int num10 = 9;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(0, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            };
            array9[num10] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array10 = spawnDescriptors;
            int num11 = 10;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(0, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            };
            array10[num11] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array11 = spawnDescriptors;
            int num12 = 11;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(0, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            };
            array11[num12] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array12 = spawnDescriptors;
            int num13 = 12;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(0, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            };
            array12[num13] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array13 = spawnDescriptors;
            int num14 = 13;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-9, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            };
            array13[num14] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array14 = spawnDescriptors;
            int num15 = 14;
            // Entries 14 to 25 are twelve wooden dining chairs. Together they occupy every cell
            // bordering the 3x3 block from (-4,0) to (-2,2), which is centred on the table at
            // (-3,1). Each side faces inward: the top row faces South, the right column West, the
            // bottom row North and the left column East.
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            };
            array14[num15] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array15 = spawnDescriptors;
            int num16 = 15;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-3, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            };
            array15[num16] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array16 = spawnDescriptors;
            int num17 = 16;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-2, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            };
            array16[num17] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array17 = spawnDescriptors;
            int num18 = 17;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-1, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            };
            array17[num18] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array18 = spawnDescriptors;
            int num19 = 18;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-1, 0, 1),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            };
            array18[num19] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array19 = spawnDescriptors;
            int num20 = 19;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-1, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.West
            };
            array19[num20] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array20 = spawnDescriptors;
            int num21 = 20;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-2, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            };
            array20[num21] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array21 = spawnDescriptors;
            int num22 = 21;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-3, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            };
            array21[num22] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array22 = spawnDescriptors;
            int num23 = 22;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            };
            array22[num23] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array23 = spawnDescriptors;
            int num24 = 23;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-5, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            };
            array23[num24] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array24 = spawnDescriptors;
            int num25 = 24;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-5, 0, 1),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            };
            array24[num25] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array25 = spawnDescriptors;
            int num26 = 25;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-5, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            };
            array25[num26] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array26 = spawnDescriptors;
            int num27 = 26;
            // Entries 26 to 34 are nine wooden beds rotated South, one per x from 1 to 9 along z =
            // -1. The spawn loop marks each for prisoners because ThingMaker produces a
            // Building_Bed for them.
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(1, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            };
            array26[num27] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array27 = spawnDescriptors;
            int num28 = 27;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(2, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            };
            array27[num28] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array28 = spawnDescriptors;
            int num29 = 28;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(3, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            };
            array28[num29] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array29 = spawnDescriptors;
            int num30 = 29;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(4, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            };
            array29[num30] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array30 = spawnDescriptors;
            int num31 = 30;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(5, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            };
            array30[num31] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array31 = spawnDescriptors;
            int num32 = 31;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(6, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            };
            array31[num32] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array32 = spawnDescriptors;
            int num33 = 32;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(7, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            };
            array32[num33] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array33 = spawnDescriptors;
            int num34 = 33;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(8, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            };
            array33[num34] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array34 = spawnDescriptors;
            int num35 = 34;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(9, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.South
            };
            array34[num35] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array35 = spawnDescriptors;
            int num36 = 35;
            // Entries 35 to 43 mirror the first bed row along z = -5 with North rotation, giving
            // 18 beds in total, indices 26 to 43.
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(1, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            };
            array35[num36] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array36 = spawnDescriptors;
            int num37 = 36;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(2, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            };
            array36[num37] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array37 = spawnDescriptors;
            int num38 = 37;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(3, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            };
            array37[num38] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array38 = spawnDescriptors;
            int num39 = 38;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(4, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            };
            array38[num39] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array39 = spawnDescriptors;
            int num40 = 39;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(5, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            };
            array39[num40] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array40 = spawnDescriptors;
            int num41 = 40;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(6, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            };
            array40[num41] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array41 = spawnDescriptors;
            int num42 = 41;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(7, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            };
            array41[num42] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array42 = spawnDescriptors;
            int num43 = 42;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(8, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            };
            array42[num43] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array43 = spawnDescriptors;
            int num44 = 43;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(9, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            };
            array43[num44] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array44 = spawnDescriptors;
            int num45 = 44;
            // The paste dispenser, hopper and cooler get null stuff because their defs are created
            // without a material. Only the door, wall, chair, bed and table entries pass a stuff
            // def.
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, -3),
                thing = ThingMaker.MakeThing(ThingDef.Named("NutrientPasteDispenser"), null),
                rot = Rot4.East
            };
            array44[num45] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array45 = spawnDescriptors;
            int num46 = 45;
            // The hopper sits at (-8,-5). That is two cells south of the dispenser at (-8,-3) on
            // the same x column.
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-8, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Hopper"), null),
                rot = Rot4.North
            };
            array45[num46] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array46 = spawnDescriptors;
            int num47 = 46;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-7, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Cooler"), null),
                rot = Rot4.East
            };
            array46[num47] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array47 = spawnDescriptors;
            int num48 = 47;
            // The steel table at (-3,1) is the centre of the chair ring described above. Its
            // position relative to the chairs only holds if its offset and the chair offsets are
            // changed together.
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-3, 0, 1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Table3x3c"), ThingDef.Named("Steel")),
                rot = Rot4.North
            };
            array47[num48] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array48 = spawnDescriptors;
            int num49 = 48;
            // Entries 48 to 51 are four standing lamps at (-5,3), (-1,3), (-5,-1) and (-1,-1).
            // These are the four corner cells of the chair ring, which no chair occupies.
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-5, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp"), null),
                rot = Rot4.North
            };
            array48[num49] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array49 = spawnDescriptors;
            int num50 = 49;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-1, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp"), null),
                rot = Rot4.North
            };
            array49[num50] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array50 = spawnDescriptors;
            int num51 = 50;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-5, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp"), null),
                rot = Rot4.North
            };
            array50[num51] = spawnDescriptor;
            SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array51 = spawnDescriptors;
            int num52 = 51;
            spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
            {
                offset = new IntVec3(-1, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp"), null),
                rot = Rot4.North
            };
            array51[num52] = spawnDescriptor;
            // ResolveParams is a struct, so rp2 is a copy and the edits below never reach rp. Each
            // Push takes rp2 as it stands at that moment. So roof gets rp unchanged, edgeFloor
            // gets Concrete, and floor gets PavedTile. The cooler-temp and edge-wall symbols get
            // PavedTile plus marble wallStuff.
            ResolveParams rp2 = rp;
            // The symbol stack is last-in-first-out, and pushed symbols run only after this
            // Resolve returns. The edge-wall symbol, pushed last, therefore resolves first, and
            // roof resolves last. All the direct GenSpawn calls below happen before any of them.
            BaseGen.symbolStack.Push("roof", rp2, null);
            // This is set after the roof push and before the edgeFloor push, so only edgeFloor and
            // the later pushes see Concrete.
            rp2.floorDef = TerrainDef.Named("Concrete");
            BaseGen.symbolStack.Push("edgeFloor", rp2, null);
            // Overwriting floorDef here replaces Concrete for the floor push and for every push
            // after it. edgeFloor keeps Concrete because it was copied when pushed.
            rp2.floorDef = TerrainDef.Named("PavedTile");
            BaseGen.symbolStack.Push("floor", rp2, null);
            // wallStuff is assigned only now, so of the five pushed symbols just the last two
            // receive marble as wall material.
            rp2.wallStuff = ThingDef.Named("BlocksMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementCoolerTemp", rp2, null);
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", rp2, null);
            // This reads the same map that the spawn loops below fetch again through
            // BaseGen.globalSettings.map, so both refer to one map.
            Map map = BaseGen.globalSettings.map;
            // Every spawn in this method is positioned relative to this cell. Moving the rectangle
            // moves the whole layout with it, with no clipping or bounds check on the offsets.
            IntVec3 centerCell = rp.rect.CenterCell;
            // These four cells are left free by every descriptor offset in the table. Only the hot
            // branch uses all four; the cold branches use just offset and offset2.
            IntVec3 offset = new IntVec3(-2, 0, -2);
            IntVec3 offset2 = new IntVec3(-1, 0, -2);
            IntVec3 offset3 = new IntVec3(-2, 0, -4);
            IntVec3 offset4 = new IntVec3(-1, 0, -4);
            // The comparisons are strict, so an outdoor temperature from 3 to 22 inclusive spawns
            // no climate building at all. For example, 25 gives four passive coolers, 22 gives
            // nothing, and 2 goes to the cold branch.
            if (map.mapTemperature.OutdoorTemp > 22f)
            {
                // These climate buildings get the map's default rotation and no SetFaction call.
                // WipeMode.Vanish removes anything already in their footprint.
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler"), null), centerCell + offset, map, WipeMode.Vanish);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler"), null), centerCell + offset2, map, WipeMode.Vanish);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler"), null), centerCell + offset3, map, WipeMode.Vanish);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler"), null), centerCell + offset4, map, WipeMode.Vanish);
            }
            else if (map.mapTemperature.OutdoorTemp < 3f)
            {
                // A null faction is treated like an Industrial or higher one and gets electric
                // heaters. The comparison relies on the TechLevel enum order, so Industrial,
                // Spacer, Ultra and Archotech all take this path.
                if (rp.faction == null || rp.faction.def.techLevel >= TechLevel.Industrial)
                {
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater"), null), centerCell + offset, map, WipeMode.Vanish);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater"), null), centerCell + offset2, map, WipeMode.Vanish);
                }
                else
                {
                    // For lower-tech factions the choice depends on how cold it is. Below -20 each
                    // of the two cells gets a campfire; between -20 and 3 each gets a torch lamp.
                    // For example, -25 gives two campfires and 0 gives two torch lamps. The
                    // ternary is evaluated separately on each line, so each cell gets its own new
                    // Thing.
                    GenSpawn.Spawn((map.mapTemperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire"), null) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp"), null), centerCell + offset, map, WipeMode.Vanish);
                    GenSpawn.Spawn((map.mapTemperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire"), null) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp"), null), centerCell + offset2, map, WipeMode.Vanish);
                }
            }
            // Descriptors spawn in array order, doors first and lamps last. Because each spawn
            // uses WipeMode.Vanish, an entry whose footprint overlaps an earlier one, or a climate
            // building placed above, clears what is already there.
            foreach (SymbolResolver_KurinSettlementJail.SpawnDescriptor spawnDescriptor2 in spawnDescriptors)
            {
                Thing thing = spawnDescriptor2.thing;
                // Only things whose class is Building_Bed pass this cast. The chairs, tables,
                // walls and other entries skip the prisoner flag.
                Building_Bed building_Bed = thing as Building_Bed;
                if (building_Bed != null)
                {
                    // The flag is set before spawning, so the bed enters the map already
                    // designated for prisoners.
                    building_Bed.ForPrisoners = true;
                }
                // Every descriptor, walls and doors included, takes rp.faction. When rp.faction is
                // null, that null is passed straight through.
                thing.SetFaction(rp.faction, null);
                // Each Thing is placed at its offset with the descriptor's rotation. This overload
                // supplies the rotation explicitly, unlike the climate spawns above, which use the
                // default.
                GenSpawn.Spawn(thing, centerCell + spawnDescriptor2.offset, BaseGen.globalSettings.map, spawnDescriptor2.rot, WipeMode.Vanish, false, false);
            }
            // Either check alone enables the block: the package-id lookup or the display-name
            // lookup. The mod-specific def names below are resolved only inside this branch.
            // Without the mod, ThingDef.Named would be asked for defs that do not exist.
            if (ModsConfig.IsActive("Dubwise.DubsBadHygiene") || ModLister.HasActiveModWithName("Dubs Bad Hygiene"))
            {
                // A second, separate table of ten entries. Its length must match the indices 0 to
                // 9 filled below, for the same reason as the main table.
                SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array53 = new SymbolResolver_KurinSettlementJail.SpawnDescriptor[10];
                SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array54 = array53;
                int num53 = 0;
                // Two steel showers go at (-9,1) and (-9,-1) and two toilets at (-9,5) and (-9,3).
                // These share the x = -9 column with the marble walls at even z values.
                spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
                {
                    offset = new IntVec3(-9, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ShowerStuff"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                };
                array54[num53] = spawnDescriptor;
                SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array55 = array53;
                int num54 = 1;
                spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
                {
                    offset = new IntVec3(-9, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ShowerStuff"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                };
                array55[num54] = spawnDescriptor;
                SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array56 = array53;
                int num55 = 2;
                spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
                {
                    offset = new IntVec3(-9, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStuff"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                };
                array56[num55] = spawnDescriptor;
                SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array57 = array53;
                int num56 = 3;
                spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
                {
                    offset = new IntVec3(-9, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStuff"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                };
                array57[num56] = spawnDescriptor;
                SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array58 = array53;
                int num57 = 4;
                // Four toilet stall doors fill x = -8 at z = 5, 3, 1 and -1. They alternate with
                // the marble walls at z = 4, 2 and 0 from the main table.
                spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
                {
                    offset = new IntVec3(-8, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                };
                array58[num57] = spawnDescriptor;
                SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array59 = array53;
                int num58 = 5;
                spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
                {
                    offset = new IntVec3(-8, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                };
                array59[num58] = spawnDescriptor;
                SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array60 = array53;
                int num59 = 6;
                spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
                {
                    offset = new IntVec3(-8, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                };
                array60[num59] = spawnDescriptor;
                SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array61 = array53;
                int num60 = 7;
                spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
                {
                    offset = new IntVec3(-8, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                };
                array61[num60] = spawnDescriptor;
                SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array62 = array53;
                int num61 = 8;
                // A basin goes at (-6,5). The fountain goes at (-1,-5), just west of the wall
                // column at x = 0.
                spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
                {
                    offset = new IntVec3(-6, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("BasinStuff"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                };
                array62[num61] = spawnDescriptor;
                SymbolResolver_KurinSettlementJail.SpawnDescriptor[] array63 = array53;
                int num62 = 9;
                spawnDescriptor = new SymbolResolver_KurinSettlementJail.SpawnDescriptor
                {
                    offset = new IntVec3(-1, 0, -5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                };
                array63[num62] = spawnDescriptor;
                // Unlike the main loop there is no bed check here, since none of these entries is
                // a bed. Faction assignment and spawn options match the main loop. These spawn
                // after all main-table items, so WipeMode.Vanish would clear any main item sharing
                // a cell.
                foreach (SymbolResolver_KurinSettlementJail.SpawnDescriptor spawnDescriptor3 in array53)
                {
                    Thing thing = spawnDescriptor3.thing;
                    thing.SetFaction(rp.faction, null);
                    GenSpawn.Spawn(thing, centerCell + spawnDescriptor3.offset, BaseGen.globalSettings.map, spawnDescriptor3.rot, WipeMode.Vanish, false, false);
                }
            }
            // As with the hygiene block, the mod-specific def name is looked up only when the
            // package id or display name is found active.
            if (ModsConfig.IsActive("VanillaExpanded.VFECore") || ModLister.HasActiveModWithName("Vanilla Furniture Expanded"))
            {
                // The radio goes at (-7,0), a cell between the chair ring's left column at x = -5
                // and the wall pair at x = -9 and -8. This spawn has no SetFaction call.
                IntVec3 radioOffset = new IntVec3(-7, 0, 0);
                Thing radio = ThingMaker.MakeThing(ThingDef.Named("Radio_Spacer"), null);
                Rot4 rot = Rot4.South;
                GenSpawn.Spawn(radio, centerCell + radioOffset, map, rot, WipeMode.Vanish, false, false);
            }
        }


        /// <summary>
        /// One planned placement. offset is added to the rect centre, thing is the already-created
        /// object to spawn, and rot is the rotation passed to GenSpawn.Spawn.
        /// </summary>
        private struct SpawnDescriptor
        {
            /// <summary>
            /// Relative to rp.rect.CenterCell; the y component is 0 in every entry.
            /// </summary>
            public IntVec3 offset;
            /// <summary>
            /// Created when the table is built and spawned once by the loops in Resolve. Sharing
            /// one Thing between two entries would mean spawning it twice.
            /// </summary>
            public Thing thing;
            /// <summary>
            /// Used only for the descriptor spawns. The climate buildings are spawned without an
            /// explicit rotation.
            /// </summary>
            public Rot4 rot;
        }
    }
}
