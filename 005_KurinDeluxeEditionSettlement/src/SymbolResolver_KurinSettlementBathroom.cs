/*
 * Builds a bathroom room for a settlement during map generation by spawning a fixed layout of
 * things around the center cell of the rectangle it is given. Resolve first prepares a 48-entry
 * table of marble walls, a wooden autodoor and two standing lamps. It then pushes follow-up
 * symbols (roof, concrete edge floor, meal placement, edge walls) onto BaseGen's symbol stack and
 * spawns climate devices chosen from the outdoor temperature. Next it spawns the table entries.
 * When a particular hygiene mod is active it also adds showers, toilets, stall doors, bathtubs,
 * basins, a pool, hot tubs, sewage pipes and a water-fill symbol. Positions are offsets from the
 * center cell, held in the nested SpawnDescriptor struct.
 */
using Verse;
using RimWorld;
using RimWorld.BaseGen;

namespace KurinDeluxeEditionSettlement {
	/// <summary>
	/// Places most of the room's contents directly with GenSpawn rather than through child symbols;
	/// only the roof, floor, walls, meals and water steps go onto the stack. The layout is fixed:
	/// it does not scale with rp.rect and only reads the rect's center cell.
	/// </summary>
	public class SymbolResolver_KurinSettlementBathroom : SymbolResolver {

		/// <summary>
		/// Spawning happens inside this call, while the pushed symbols run only after it returns,
		/// because BaseGen pops and resolves the stack one entry at a time. So the things spawned
		/// here are already on the map when the edge walls, floor and roof resolvers run.
		/// rp.faction may be null; then the spawned things get no faction and the heater branch is
		/// taken in cold climates.
		/// </summary>
		public override void Resolve(ResolveParams rp)
		{
			// Entries 0 to 2 are the door and two lamps. Entries 3 to 38 are the paired wall rows
			// at z = 5/4 and z = -5/-4 (nine x values, two rows, two sides: 9 × 2 × 2 = 36).
			// Entries 39 to 47 are three three-cell walls on the east side. Every slot must be
			// filled, since the spawn loop calls thing.SetFaction on each entry and a default
			// descriptor would have a null thing.
			var list = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor[48];
			// The door sits at x = -10, the westmost offset in the layout, facing east; it is made
			// from WoodLog while the walls use BlocksMarble.
			list[0] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-10, 0, 0),
				thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
				rot = Rot4.East
			};
			// The two standing lamps at (-7,0,0) and (6,0,0) are excluded by defName from the
			// flick step in the spawn loop.
			list[1] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-7, 0, 0),
				thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp"), null),
				rot = Rot4.North
			};
			list[2] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(6, 0, 0),
				thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp"), null),
				rot = Rot4.North
			};
			// North-side walls stand at every even x from -8 to 8 in both rows z = 5 and z = 4,
			// forming two-cell dividers. The odd x cells between them are where the shower stalls
			// and their doors go in the mod branch.
			list[3] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-8, 0, 5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[4] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-8, 0, 4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[5] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-6, 0, 5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[6] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-6, 0, 4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[7] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-4, 0, 5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[8] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-4, 0, 4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[9] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-2, 0, 5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[10] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-2, 0, 4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[11] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(0, 0, 5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[12] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(0, 0, 4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			// After x = 0 the entries continue from x = 8 down to x = 2; the order has no effect
			// because no two wall offsets share a cell.
			list[13] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(8, 0, 5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[14] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(8, 0, 4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[15] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(6, 0, 5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[16] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(6, 0, 4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[17] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(4, 0, 5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[18] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(4, 0, 4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[19] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(2, 0, 5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[20] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(2, 0, 4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			// The south side repeats the north pattern at z = -5 and z = -4, framing the toilet
			// stalls and their doors at the odd x cells.
			list[21] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-8, 0, -5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[22] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-8, 0, -4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[23] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-6, 0, -5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[24] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-6, 0, -4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[25] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-4, 0, -5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[26] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-4, 0, -4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[27] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-2, 0, -5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[28] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(-2, 0, -4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[29] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(0, 0, -5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[30] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(0, 0, -4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[31] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(8, 0, -5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[32] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(8, 0, -4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[33] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(6, 0, -5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[34] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(6, 0, -4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[35] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(4, 0, -5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[36] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(4, 0, -4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[37] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(2, 0, -5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[38] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(2, 0, -4),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			// Walls at x = 7, 8, 9 in rows z = 2, 0 and -2 split the east end into two one-row
			// bays at z = 1 and z = -1, which receive the bathtubs and their doors in the mod
			// branch. With the center at (50,0,50), this entry lands on (57,0,52).
			list[39] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(7, 0, 2),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[40] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(8, 0, 2),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[41] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(9, 0, 2),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[42] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(7, 0, 0),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[43] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(8, 0, 0),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[44] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(9, 0, 0),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[45] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(7, 0, -2),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[46] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(8, 0, -2),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			list[47] = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
			{
				offset = new IntVec3(9, 0, -2),
				thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
				rot = Rot4.North
			};
			// Fields are assigned on subParms between pushes. Roof is pushed before floorDef and
			// wallStuff are set, edgeFloor after floorDef only, and the last two pushes after
			// both.
			var subParms = rp;

			// The symbol stack is last in, first out, so among these four the edge walls resolver
			// runs first and the roof last, all after this method returns.
			BaseGen.symbolStack.Push("roof", subParms);

			subParms.floorDef = TerrainDef.Named("Concrete");
			// Concrete is set just before this push so the edgeFloor entry carries it.
			BaseGen.symbolStack.Push("edgeFloor", subParms);

			// wallStuff is set to BlocksMarble, the same stuff as the walls in list, before the
			// meal and edge wall pushes.
			subParms.wallStuff = ThingDef.Named("BlocksMarble");
			BaseGen.symbolStack.Push("randomlyPlaceMealsOnTables", subParms);
			BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", subParms);

			// The map comes from BaseGen's global settings, the same map both spawn loops below
			// use.
			var map = BaseGen.globalSettings.map;
			// All offsets are added to this center cell. They span x from -10 to 9 and z from -5
			// to 5, and nothing here checks that rp.rect is large enough to hold them.
			var point = rp.rect.CenterCell;
			// Four climate device positions, two at x = -9 and two at x = 6, at z = 2 and z = -2;
			// none of these cells is used by an entry in list.
			var offsetNS = new IntVec3(-9, 0, 2);
			var offsetNS2 = new IntVec3(-9, 0, -2);
			var offsetNS3 = new IntVec3(6, 0, 2);
			var offsetNS4 = new IntVec3(6, 0, -2);
			var temperature = map.mapTemperature;
			// There are three bands. Above 22 gives passive coolers, below 3 gives heat sources,
			// and from 3 to 22 inclusive nothing is placed. For example, at exactly 22 or exactly
			// 3 no device is spawned.
			if (temperature.OutdoorTemp > 22f)
			{
				// These four spawns, like the heater, campfire and torch lamp ones below, pass no
				// rotation and no faction.
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), point + offsetNS, map);
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), point + offsetNS2, map);
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), point + offsetNS3, map);
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), point + offsetNS4, map);
			}
			else if (temperature.OutdoorTemp < 3f)
			{
				// A null faction counts the same as one at Industrial tech or later, so
				// factionless generation gets heaters. Only factions with a lower tech level take
				// the fire branch.
				if (rp.faction == null || rp.faction.def.techLevel >= TechLevel.Industrial)
				{
					GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), point + offsetNS, map);
					GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), point + offsetNS2, map);
					GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), point + offsetNS3, map);
					GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), point + offsetNS4, map);
				}
				else
				{
					// Each of the four calls picks Campfire below -20 and TorchLamp otherwise. At
					// -25 all four are campfires; at -10 all four are torch lamps.
					GenSpawn.Spawn((temperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), point + offsetNS, map);
					GenSpawn.Spawn((temperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), point + offsetNS2, map);
					GenSpawn.Spawn((temperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), point + offsetNS3, map);
					GenSpawn.Spawn((temperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), point + offsetNS4, map);
				}
			}
			// The table is spawned after the climate devices, but their cells do not overlap, so
			// the order does not matter between these two groups.
			for (int i = 0; i < list.Length; i++) {
				SymbolResolver_KurinSettlementBathroom.SpawnDescriptor spawnDescriptor = list[i];
				Thing thing = spawnDescriptor.thing;
				// Any entry with a CompFlickable gets DoFlick, which toggles its switch, unless
				// its defName is Heater or StandingLamp; the lamps therefore keep their starting
				// switch state.
				if (thing.HasComp<CompFlickable>()) {
					if (thing.def.defName != "Heater" && thing.def.defName != "StandingLamp") {
						thing.TryGetComp<CompFlickable>().DoFlick();
					};
				};
				// Ownership comes from rp.faction; a null faction leaves the thing unowned.
				thing.SetFaction(rp.faction, null);
				// Anything the spawn has to clear from the target cells is removed with
				// WipeMode.Vanish rather than refunded or moved aside.
				GenSpawn.Spawn(thing, point + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot, WipeMode.Vanish, false, false);
			}

			// Dirty fix to differentiate things
			if (ModsConfig.IsActive("Dubwise.DubsBadHygiene") || ModLister.HasActiveModWithName("Dubs Bad Hygiene"))
			{
				// The array is built inside the mod check, so the mod's def names, such as
				// ShowerStuff and ToiletStuff, are looked up only when the mod is active. It has
				// 49 entries: ten showers, ten toilets, twenty stall doors, two bathtub doors, two
				// bathtubs, two basins, one pool and two hot tubs.
				SymbolResolver_KurinSettlementBathroom.SpawnDescriptor[] list2 = new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor[]
				{
					// Shower field Y = 5

					// Shower stalls
					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						// Showers fill the odd x cells from -9 to 9 in row z = 5, between the wall
						// pairs at even x, each with a stall door one cell south at z = 4. Toilets
						// mirror this at z = -5 facing south, with doors at z = -4. The bathtubs
						// sit at (8,0,±1) inside the east bays behind doors at x = 7, and the
						// basins face west at (-9,0,±1).
						offset = new IntVec3(-9, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ShowerStuff"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-7, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ShowerStuff"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-5, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ShowerStuff"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-3, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ShowerStuff"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-1, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ShowerStuff"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(9, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ShowerStuff"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(7, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ShowerStuff"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(5, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ShowerStuff"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(3, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ShowerStuff"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(1, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ShowerStuff"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					// Toilets field Y = -5

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-9, 0, -5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStuff"), ThingDef.Named("Steel")),
						rot = Rot4.South
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-7, 0, -5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStuff"), ThingDef.Named("Steel")),
						rot = Rot4.South
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-5, 0, -5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStuff"), ThingDef.Named("Steel")),
						rot = Rot4.South
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-3, 0, -5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStuff"), ThingDef.Named("Steel")),
						rot = Rot4.South
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-1, 0, -5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStuff"), ThingDef.Named("Steel")),
						rot = Rot4.South
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(9, 0, -5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStuff"), ThingDef.Named("Steel")),
						rot = Rot4.South
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(7, 0, -5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStuff"), ThingDef.Named("Steel")),
						rot = Rot4.South
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(5, 0, -5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStuff"), ThingDef.Named("Steel")),
						rot = Rot4.South
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(3, 0, -5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStuff"), ThingDef.Named("Steel")),
						rot = Rot4.South
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(1, 0, -5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStuff"), ThingDef.Named("Steel")),
						rot = Rot4.South
					},

					// Shower stall doors

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-9, 0, 4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-7, 0, 4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-5, 0, 4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-3, 0, 4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-1, 0, 4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(9, 0, 4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(7, 0, 4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(5, 0, 4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(3, 0, 4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(1, 0, 4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					// Toilet stall doors

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-9, 0, -4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-7, 0, -4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-5, 0, -4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-3, 0, -4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-1, 0, -4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(9, 0, -4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(7, 0, -4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(5, 0, -4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(3, 0, -4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(1, 0, -4),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					// Bathtub stall doors

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(7, 0, 1),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.East
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(7, 0, -1),
						thing = ThingMaker.MakeThing(ThingDef.Named("ToiletStallDoor"), ThingDef.Named("Steel")),
						rot = Rot4.East
					},

					// Bathtub stalls

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(8, 0, 1),
						thing = ThingMaker.MakeThing(ThingDef.Named("BathtubStuff"), ThingDef.Named("Steel")),
						rot = Rot4.East
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(8, 0, -1),
						thing = ThingMaker.MakeThing(ThingDef.Named("BathtubStuff"), ThingDef.Named("Steel")),
						rot = Rot4.East
					},

					// Sinks

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-9, 0, 1),
						thing = ThingMaker.MakeThing(ThingDef.Named("BasinStuff"), ThingDef.Named("Steel")),
						rot = Rot4.West
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-9, 0, -1),
						thing = ThingMaker.MakeThing(ThingDef.Named("BasinStuff"), ThingDef.Named("Steel")),
						rot = Rot4.West
					},

					// Pools

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(0, 0, 0),
						thing = ThingMaker.MakeThing(ThingDef.Named("DBHSwimmingPool"), ThingDef.Named("BlocksMarble")),
						rot = Rot4.South
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-6, 0, 1),
						thing = ThingMaker.MakeThing(ThingDef.Named("HotTub"), ThingDef.Named("Steel")),
						rot = Rot4.North
					},

					new SymbolResolver_KurinSettlementBathroom.SpawnDescriptor
					{
						offset = new IntVec3(-6, 0, -2),
						thing = ThingMaker.MakeThing(ThingDef.Named("HotTub"), ThingDef.Named("Steel")),
						rot = Rot4.North
					}
				};

				// Pushed after the earlier four, so it resolves before them once this method
				// returns. It receives subParms with Concrete and BlocksMarble already set.
				BaseGen.symbolStack.Push("symbolResolverKurinSettlementFillWater", subParms);

				// Sewage pipes
				var offsetP1 = new IntVec3(5, 0, 0);
				var offsetP2 = new IntVec3(6, 0, 0);
				var offsetP3 = new IntVec3(7, 0, 0);
				var offsetP4 = new IntVec3(8, 0, 0);

				// The pipes run along z = 0 from x = 5 to 8 and are spawned after list and before
				// list2, with no faction or rotation. (6,0,0) is also the second standing lamp's
				// cell, and (7,0,0) and (8,0,0) are wall cells from list.
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")), point + offsetP1, map);
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")), point + offsetP2, map);
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")), point + offsetP3, map);
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel")), point + offsetP4, map);

				// The mod fixtures go down last, each with rp.faction and its own rotation and
				// with WipeMode.Vanish like the first loop; unlike that loop there is no flick
				// step.
				foreach (SymbolResolver_KurinSettlementBathroom.SpawnDescriptor spawnDescriptor2 in list2)
				{
					Thing thing = spawnDescriptor2.thing;
					thing.SetFaction(rp.faction, null);
					GenSpawn.Spawn(thing, point + spawnDescriptor2.offset, BaseGen.globalSettings.map, spawnDescriptor2.rot, WipeMode.Vanish, false, false);
				}
			}
		}
		
		/// <summary>
		/// Pairs an already made thing with where and how to place it. Both tables call ThingMaker
		/// when the descriptor is built, so each thing exists before any spawn happens.
		/// </summary>
		private struct SpawnDescriptor {
			/// <summary>
			/// Offset from rp.rect.CenterCell; the y component is 0 in every entry here.
			/// </summary>
			public IntVec3 offset;
			/// <summary>
			/// Made up front with its stuff; the spawn loops set its faction just before placing
			/// it.
			/// </summary>
			public Thing thing;
			/// <summary>
			/// Rotation passed to GenSpawn.Spawn. Most entries use North; the door, bathtubs and
			/// their doors use East, the toilets and pool South, and the basins West.
			/// </summary>
			public Rot4 rot;
		}
	}
}
