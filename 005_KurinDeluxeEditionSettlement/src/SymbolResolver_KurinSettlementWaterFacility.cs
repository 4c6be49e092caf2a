/*
 * When Dubs Bad Hygiene is detected, places a fixed layout of 49 buildings around the center of
 * the resolve rectangle: deep water well inlets, fountains, short runs of steel sewage pipe, air
 * conditioner outdoor units and water troughs. Each table entry pairs a newly made Thing with an
 * offset from rp.rect.CenterCell and a rotation. The whole table is built first, then one loop
 * assigns rp.faction and spawns every entry in index order. Target cells are used as given, with
 * no bounds or occupancy check. The offsets reach 35 cells east and west of the center and 44
 * cells north and south.
 */
using RimWorld;
using RimWorld.BaseGen;
using KurinDeluxeEditionSettlement;
using Verse;

namespace KurinDeluxeEditionSettlement
{
    public class SymbolResolver_KurinSettlementWaterFacility : SymbolResolver
    {
        //had to do this to make this into a list of objects
        private struct SpawnDescriptor
        {
            /// <summary>
            /// Cell offset added to the rect's center. The y part is always 0 here, so only x
            /// (east) and z (north) move the spawn.
            /// </summary>
            public IntVec3 offset;

            /// <summary>
            /// Made by ThingMaker while the table is built, so each Resolve call creates its own
            /// new instances. Entries that take a stuff use Steel.
            /// </summary>
            public Thing thing;

            /// <summary>
            /// Rotation passed to GenSpawn.Spawn; every entry here uses Rot4.North.
            /// </summary>
            public Rot4 rot;
        }

        public override void Resolve(ResolveParams rp)
        {
			// Same gate as the plumbing resolver: either the package id is active or a mod with
			// that display name is loaded. Otherwise nothing is made.
			if (ModsConfig.IsActive("Dubwise.DubsBadHygiene") || ModLister.HasActiveModWithName("Dubs Bad Hygiene"))
			{
				// The size must equal the highest index filled below plus one. Indices 0 to 48 are
				// all set; an unset slot would hold a null thing and throw at SetFaction.
				SpawnDescriptor[] array = new SpawnDescriptor[49];
				// Well inlets come in mirrored pairs at x = -35 and 35 for z = 39, 12, -12 and
				// -39. There are also single inlets at (0, 44), (0, -44) and (2, 2).
				array[0] = new SpawnDescriptor
				{
					offset = new IntVec3(-35, 0, 39),
					thing = ThingMaker.MakeThing(ThingDef.Named("DeepWaterWellInlet")),
					rot = Rot4.North
				};
				array[1] = new SpawnDescriptor
				{
					offset = new IntVec3(35, 0, 39),
					thing = ThingMaker.MakeThing(ThingDef.Named("DeepWaterWellInlet")),
					rot = Rot4.North
				};
				// Fountain one cell north of the inlet at (35, 39).
				array[2] = new SpawnDescriptor
				{
					offset = new IntVec3(35, 0, 40),
					thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[3] = new SpawnDescriptor
				{
					offset = new IntVec3(-35, 0, 12),
					thing = ThingMaker.MakeThing(ThingDef.Named("DeepWaterWellInlet")),
					rot = Rot4.North
				};
				array[4] = new SpawnDescriptor
				{
					offset = new IntVec3(35, 0, 12),
					thing = ThingMaker.MakeThing(ThingDef.Named("DeepWaterWellInlet")),
					rot = Rot4.North
				};
				array[5] = new SpawnDescriptor
				{
					offset = new IntVec3(-35, 0, -12),
					thing = ThingMaker.MakeThing(ThingDef.Named("DeepWaterWellInlet")),
					rot = Rot4.North
				};
				array[6] = new SpawnDescriptor
				{
					offset = new IntVec3(35, 0, -12),
					thing = ThingMaker.MakeThing(ThingDef.Named("DeepWaterWellInlet")),
					rot = Rot4.North
				};
				array[7] = new SpawnDescriptor
				{
					offset = new IntVec3(-35, 0, -39),
					thing = ThingMaker.MakeThing(ThingDef.Named("DeepWaterWellInlet")),
					rot = Rot4.North
				};
				array[8] = new SpawnDescriptor
				{
					offset = new IntVec3(35, 0, -39),
					thing = ThingMaker.MakeThing(ThingDef.Named("DeepWaterWellInlet")),
					rot = Rot4.North
				};
				array[9] = new SpawnDescriptor
				{
					offset = new IntVec3(0, 0, 44),
					thing = ThingMaker.MakeThing(ThingDef.Named("DeepWaterWellInlet")),
					rot = Rot4.North
				};
				array[10] = new SpawnDescriptor
				{
					offset = new IntVec3(0, 0, -44),
					thing = ThingMaker.MakeThing(ThingDef.Named("DeepWaterWellInlet")),
					rot = Rot4.North
				};
				// The inlet at (2, 2) starts a straight column, with pipes following at x = 2 from
				// z = 3 through 8.
				array[11] = new SpawnDescriptor
				{
					offset = new IntVec3(2, 0, 2),
					thing = ThingMaker.MakeThing(ThingDef.Named("DeepWaterWellInlet")),
					rot = Rot4.North
				};
				// Six pipe cells, entries 12 to 17, each one z step north of the last.
				array[12] = new SpawnDescriptor
				{
					offset = new IntVec3(2, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[13] = new SpawnDescriptor
				{
					offset = new IntVec3(2, 0, 4),
					thing = ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[14] = new SpawnDescriptor
				{
					offset = new IntVec3(2, 0, 5),
					thing = ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[15] = new SpawnDescriptor
				{
					offset = new IntVec3(2, 0, 6),
					thing = ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[16] = new SpawnDescriptor
				{
					offset = new IntVec3(2, 0, 7),
					thing = ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[17] = new SpawnDescriptor
				{
					offset = new IntVec3(2, 0, 8),
					thing = ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				// Fountains 18 to 30 sit in pairs, for example (-1, 23) and (1, 23). They also
				// form a 2 by 2 grid at x = -25/-23, z = 19/17, and the one at (28, -44) has no
				// partner.
				array[18] = new SpawnDescriptor
				{
					offset = new IntVec3(-1, 0, 23),
					thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[19] = new SpawnDescriptor
				{
					offset = new IntVec3(1, 0, 23),
					thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[20] = new SpawnDescriptor
				{
					offset = new IntVec3(-1, 0, 13),
					thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[21] = new SpawnDescriptor
				{
					offset = new IntVec3(1, 0, 13),
					thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[22] = new SpawnDescriptor
				{
					offset = new IntVec3(-25, 0, 19),
					thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[23] = new SpawnDescriptor
				{
					offset = new IntVec3(-23, 0, 19),
					thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[24] = new SpawnDescriptor
				{
					offset = new IntVec3(-25, 0, 17),
					thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[25] = new SpawnDescriptor
				{
					offset = new IntVec3(-23, 0, 17),
					thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[26] = new SpawnDescriptor
				{
					offset = new IntVec3(-13, 0, -5),
					thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[27] = new SpawnDescriptor
				{
					offset = new IntVec3(13, 0, -5),
					thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[28] = new SpawnDescriptor
				{
					offset = new IntVec3(28, 0, -44),
					thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[29] = new SpawnDescriptor
				{
					offset = new IntVec3(-6, 0, -18),
					thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[30] = new SpawnDescriptor
				{
					offset = new IntVec3(6, 0, -18),
					thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				// Two three-cell pipe runs on row z = -18. The run from x = -9 to -7 ends next to
				// the fountain at (-6, -18), and the run from x = 7 to 9 ends next to the one at
				// (6, -18).
				array[31] = new SpawnDescriptor
				{
					offset = new IntVec3(-9, 0, -18),
					thing = ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[32] = new SpawnDescriptor
				{
					offset = new IntVec3(-8, 0, -18),
					thing = ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[33] = new SpawnDescriptor
				{
					offset = new IntVec3(-7, 0, -18),
					thing = ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[34] = new SpawnDescriptor
				{
					offset = new IntVec3(9, 0, -18),
					thing = ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[35] = new SpawnDescriptor
				{
					offset = new IntVec3(8, 0, -18),
					thing = ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[36] = new SpawnDescriptor
				{
					offset = new IntVec3(7, 0, -18),
					thing = ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				// Four air conditioner outdoor units stacked in column x = -34, from z = -40 down
				// to -43, one cell diagonally from the inlet at (-35, -39).
				array[37] = new SpawnDescriptor
				{
					offset = new IntVec3(-34, 0, -40),
					thing = ThingMaker.MakeThing(ThingDef.Named("AirConOutdoorUnit")),
					rot = Rot4.North
				};
				array[38] = new SpawnDescriptor
				{
					offset = new IntVec3(-34, 0, -41),
					thing = ThingMaker.MakeThing(ThingDef.Named("AirConOutdoorUnit")),
					rot = Rot4.North
				};
				array[39] = new SpawnDescriptor
				{
					offset = new IntVec3(-34, 0, -42),
					thing = ThingMaker.MakeThing(ThingDef.Named("AirConOutdoorUnit")),
					rot = Rot4.North
				};
				array[40] = new SpawnDescriptor
				{
					offset = new IntVec3(-34, 0, -43),
					thing = ThingMaker.MakeThing(ThingDef.Named("AirConOutdoorUnit")),
					rot = Rot4.North
				};
				// Troughs 41 to 48 pair x = -9 with x = 8 on rows z = 25, 11, -25 and -11.
				array[41] = new SpawnDescriptor
				{
					offset = new IntVec3(-9, 0, 25),
					thing = ThingMaker.MakeThing(ThingDef.Named("WaterTrough"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[42] = new SpawnDescriptor
				{
					offset = new IntVec3(8, 0, 25),
					thing = ThingMaker.MakeThing(ThingDef.Named("WaterTrough"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[43] = new SpawnDescriptor
				{
					offset = new IntVec3(-9, 0, 11),
					thing = ThingMaker.MakeThing(ThingDef.Named("WaterTrough"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[44] = new SpawnDescriptor
				{
					offset = new IntVec3(8, 0, 11),
					thing = ThingMaker.MakeThing(ThingDef.Named("WaterTrough"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[45] = new SpawnDescriptor
				{
					offset = new IntVec3(-9, 0, -25),
					thing = ThingMaker.MakeThing(ThingDef.Named("WaterTrough"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[46] = new SpawnDescriptor
				{
					offset = new IntVec3(8, 0, -25),
					thing = ThingMaker.MakeThing(ThingDef.Named("WaterTrough"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[47] = new SpawnDescriptor
				{
					offset = new IntVec3(-9, 0, -11),
					thing = ThingMaker.MakeThing(ThingDef.Named("WaterTrough"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				array[48] = new SpawnDescriptor
				{
					offset = new IntVec3(8, 0, -11),
					thing = ThingMaker.MakeThing(ThingDef.Named("WaterTrough"), ThingDef.Named("Steel")),
					rot = Rot4.North
				};
				// Computed once for all entries. With a rect centered at (50, 0, 50), entry 0
				// lands at (15, 0, 89) and entry 10 at (50, 0, 6).
				IntVec3 centerCell = rp.rect.CenterCell;
				// Entries are spawned one per iteration in index order; all 49 target cells in the
				// table are distinct.
				for (int i = 0; i < array.Length; i++)
				{
					SpawnDescriptor spawnDescriptor = array[i];
					Thing thing = spawnDescriptor.thing;
					// Set before spawning, so the building already belongs to rp.faction when it
					// joins the map.
					thing.SetFaction(rp.faction);
					// The map comes from BaseGen.globalSettings, not from rp, so this resolver
					// depends on BaseGen having set that map before it runs.
					GenSpawn.Spawn(thing, centerCell + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot);
				}
			}
        }
    }
}
