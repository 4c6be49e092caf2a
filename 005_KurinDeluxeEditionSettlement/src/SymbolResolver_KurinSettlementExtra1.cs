/*
 * Builds a furnished dormitory around the rect's center. It first pushes roof, concrete edge
 * floor, carpet floor and marble edge wall symbols onto the BaseGen stack. These run only after
 * this method returns, walls first since the stack is last-in-first-out, so everything spawned
 * here is placed before the walls, floors and roof exist. It then spawns up to three temperature
 * devices chosen by outdoor temperature and faction tech level. Last, it spawns a fixed table of
 * one autodoor plus beds, standing lamps, dressers and end tables at offsets from the center cell,
 * each owned by rp.faction.
 */
using System.Linq;
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement
{
	public class SymbolResolver_KurinSettlementExtra1 : SymbolResolver
	{
		public override void Resolve(ResolveParams rp)
		{
			// Every thing in the table is created here, before anything spawns, with wood logs as
			// stuff for all but the standing lamps. Offsets run up to 9 cells either way in x and
			// from -3 to 4 in z; nothing checks them against rp.rect. South-facing beds sit at odd
			// x in rows z = 3 and z = -1, and north-facing beds at even x in rows z = 1 and z =
			// -3. End tables fill cells between the beds of each row. The z = 0 row holds the
			// dressers, lamps and temperature devices.
			SymbolResolver_KurinSettlementExtra1.SpawnDescriptor[] baseThings = new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor[]
			{
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					// The autodoor, at z = 4, is the table's northernmost entry, one row above the
					// top bed row; that row starts at x = -7 rather than -9 like the row at z =
					// -1.
					offset = new IntVec3(-9, 0, 4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-7, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-7, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-5, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-3, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-1, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(9, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(7, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(5, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(3, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(1, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-9, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-7, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-5, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-3, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-1, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(9, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(7, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(5, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(3, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(1, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-8, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-6, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-4, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-2, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(0, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(8, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(6, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(4, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(2, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-8, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-6, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-4, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-2, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(0, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(8, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(6, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(4, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(2, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-2, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(2, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-4, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("Dresser"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(1, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("Dresser"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(5, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("Dresser"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-8, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-4, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(0, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(8, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(4, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-8, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-4, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(0, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(8, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(4, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.South
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-7, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-3, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(1, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(5, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(9, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-7, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(-3, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(1, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(5, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SymbolResolver_KurinSettlementExtra1.SpawnDescriptor
				{
					offset = new IntVec3(9, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				}
			};
			// ResolveParams is a struct, so this copy can be edited without touching rp, and each
			// Push keeps the values current at that moment. That is why the edge floor gets
			// concrete and the later floor push gets a carpet, though both come from the same
			// variable.
			ResolveParams resolveParams = rp;
			// The roof is pushed first, so it resolves last, after the walls and floors below it
			// have been placed.
			BaseGen.symbolStack.Push("roof", resolveParams, null);
			resolveParams.floorDef = TerrainDef.Named("Concrete");
			// Because this edge ring becomes concrete, the IED resolver, which skips concrete
			// cells, places no traps on it if it later walks those same cells.
			BaseGen.symbolStack.Push("edgeFloor", resolveParams, null);
			// Picks uniformly among all loaded terrain defs flagged as carpet, so the floor colour
			// can change from one generated room to the next.
			resolveParams.floorDef = DefDatabase<TerrainDef>.AllDefsListForReading.Where(delegate (TerrainDef x)
			{
				return x.IsCarpet;
			}).RandomElement<TerrainDef>();
			BaseGen.symbolStack.Push("floor", resolveParams, null);
			// Only wallStuff changes here; floorDef still holds the chosen carpet, and the wall
			// symbol pushed next receives both values.
			resolveParams.wallStuff = ThingDef.Named("BlocksMarble");
			// Pushed last of the four, so this wall symbol is the first to resolve once Resolve
			// returns.
			BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", resolveParams, null);
			Map map = BaseGen.globalSettings.map;
			// b, b2 and b3 are the three device spots on the z = 0 row, at x = -6, -1 and 6 from
			// the center. They share that row with the dressers at -4, 1 and 5 and the lamps at -2
			// and 2 without using any of their cells.
			IntVec3 centerCell = rp.rect.CenterCell;
			IntVec3 b = new IntVec3(-6, 0, 0);
			IntVec3 b2 = new IntVec3(-1, 0, 0);
			IntVec3 b3 = new IntVec3(6, 0, 0);
			// Outdoor temperature picks at most one kind of device for all three spots: above 22
			// °C passive coolers, below 3 °C heaters or fires. From 3 to 22 °C inclusive nothing
			// is spawned; for example, at 10 °C the room gets no temperature device at all.
			if (map.mapTemperature.OutdoorTemp > 22f)
			{
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + b, map);
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + b2, map);
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + b3, map);
			}
			else if (map.mapTemperature.OutdoorTemp < 3f)
			{
				// A null faction passes this test, so a faction-less room gets heaters. Only a
				// faction whose def is below Industrial tech falls through to campfires or torch
				// lamps.
				if (rp.faction == null || rp.faction.def.techLevel >= TechLevel.Industrial)
				{
					GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + b, map);
					GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + b2, map);
					GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + b3, map);
				}
				else
				{
					// Below -20 °C each spot gets a campfire, otherwise a torch lamp. For example,
					// -25 °C with a pre-industrial faction gives three campfires, while 0 °C gives
					// three torch lamps. The temperature is read again for each spot.
					GenSpawn.Spawn(map.mapTemperature.OutdoorTemp < -20f ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), centerCell + b, map);
					GenSpawn.Spawn(map.mapTemperature.OutdoorTemp < -20f ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), centerCell + b2, map);
					GenSpawn.Spawn(map.mapTemperature.OutdoorTemp < -20f ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), centerCell + b3, map);
				}
			}
			foreach (SymbolResolver_KurinSettlementExtra1.SpawnDescriptor spawnDescriptor in baseThings)
			{
				Thing thing = spawnDescriptor.thing;
				// Any table thing with a flick switch is flicked once before spawning, which
				// toggles its switch away from its default. Things whose def is Heater or
				// StandingLamp are exempt by name and keep their default; no Heater appears in the
				// table, so only the StandingLamp check changes anything here.
				if (thing.HasComp<CompFlickable>() && thing.def.defName != "Heater" && thing.def.defName != "StandingLamp")
				{
					thing.TryGetComp<CompFlickable>().DoFlick();
				}
				// The faction is set before spawning, so each thing enters the map already owned
				// by rp.faction; with a null faction it stays unowned.
				thing.SetFaction(rp.faction);
				// Each thing lands at the center cell plus its offset with its own rotation, and
				// that rotation decides which way a multi-cell bed's footprint extends from its
				// offset cell.
				GenSpawn.Spawn(thing, centerCell + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot);
			}
		}

		/// <summary>
		/// Pairs a thing that is already made but not yet spawned with where it goes, as an offset
		/// from the rect's center cell, and its rotation.
		/// </summary>
		private struct SpawnDescriptor
		{
			public IntVec3 offset;
			/// <summary>
			/// Filled when the table is built, so each Resolve call spawns freshly made things
			/// rather than reusing earlier ones.
			/// </summary>
			public Thing thing;
			public Rot4 rot;
		}
	}
}
