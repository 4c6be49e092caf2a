/*
 * Furnishes one fixed-layout workshop room for a settlement during base generation. Resolve first
 * pushes roof, floor, edge-floor, battery-charging and edge-wall symbols onto the BaseGen stack,
 * then at once spawns climate items chosen by outdoor temperature and a table of 56 prebuilt
 * things at fixed offsets from the rect's center cell. Each table entry is given the faction from
 * the resolve parameters before it is spawned. When Dubs Bad Hygiene is detected, a second table
 * of six plumbing things is spawned the same way.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement
{
	/// <summary>
	/// Only rp.rect.CenterCell is used for placement, never the rect's size, so the layout always
	/// spans x from -9 to 9 and z from -6 to 5 around that cell, whatever bounds the caller gives.
	/// </summary>
	public class SymbolResolver_KurinSettlementWorkshopSec : SymbolResolver
	{
		/// <summary>
		/// One planned spawn: the thing to place, where it goes relative to the room center, and
		/// which way it faces.
		/// </summary>
		private struct SpawnDescriptor
		{
			/// <summary>
			/// Added to the rect's center cell; every table here keeps y at 0.
			/// </summary>
			public IntVec3 offset;

			/// <summary>
			/// Created while the table is being built, so all 56 things exist before the
			/// temperature check or any spawn happens.
			/// </summary>
			public Thing thing;

			/// <summary>
			/// Passed straight to GenSpawn.Spawn as the placement rotation.
			/// </summary>
			public Rot4 rot;
		}

		public override void Resolve(ResolveParams rp)
		{
			// Entries spawn in array order. Where MakeThing gets a second ThingDef, that def is
			// the material the thing is made from, such as the wooden autodoor or the steel
			// shelves.
			SpawnDescriptor[] array = new SpawnDescriptor[56]
			{
				new SpawnDescriptor
				{
					// Worked example: with a center cell of (50, 0, 40), this door lands at (41,
					// 0, 34), the lowest z of the whole layout.
					offset = new IntVec3(-9, 0, -6),
					thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-5, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-3, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-1, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-6, 0, -5),
					thing = ThingMaker.MakeThing(ThingDef.Named("CommsConsole")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(8, 0, 2),
					thing = ThingMaker.MakeThing(ThingDef.Named("PowerSwitch")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(3, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("FirefoamPopper")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(6, 0, 2),
					thing = ThingMaker.MakeThing(ThingDef.Named("FirefoamPopper")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-8, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
					rot = Rot4.South
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-7, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
					rot = Rot4.East
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-8, 0, -2),
					thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
					rot = Rot4.South
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(5, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
					rot = Rot4.South
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(2, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
					rot = Rot4.South
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(2, 0, -2),
					thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
					rot = Rot4.South
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-8, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("BiofuelRefinery")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-4, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("BiofuelRefinery")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(0, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("BiofuelRefinery")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(1, 0, 4),
					thing = ThingMaker.MakeThing(ThingDef.Named("ElectricCrematorium"), ThingDef.Named("BlocksMarble")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-9, 0, 4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Simple")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-6, 0, 4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Material")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-3, 0, 4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Simple")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-7, 0, 5),
					thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Food_Apparatus")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-4, 0, 5),
					thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Food_Apparatus")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-4, 0, -4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Charging_Station")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-2, 0, -4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Charging_Station")),
					rot = Rot4.East
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(1, 0, -4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Advanced")),
					rot = Rot4.South
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-8, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-4, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(0, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(1, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(4, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(5, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(6, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(7, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(8, 0, 3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(5, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(7, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(9, 0, 1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(5, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(7, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(9, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(5, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(7, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(9, 0, -1),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(5, 0, -2),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(7, 0, -2),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(9, 0, -2),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(5, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(7, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(9, 0, -3),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(5, 0, -4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(7, 0, -4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(9, 0, -4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(5, 0, -5),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(7, 0, -5),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(9, 0, -5),
					thing = ThingMaker.MakeThing(ThingDef.Named("Battery")),
					rot = Rot4.West
				}
			};
			// ResolveParams is a struct, so parms is a copy and each Push stores its own copy;
			// later edits do not reach symbols already pushed. The roof therefore keeps rp's
			// floorDef, edgeFloor gets Concrete, floor and the walls get PavedTile, and only the
			// walls get BlocksMarble as wallStuff.
			ResolveParams parms = rp;
			// The symbol stack resolves last-pushed first once this method returns, so the edge
			// walls resolve before chargeBatteries, then floor, edgeFloor and finally roof.
			BaseGen.symbolStack.Push("roof", parms);
			parms.floorDef = TerrainDef.Named("Concrete");
			BaseGen.symbolStack.Push("edgeFloor", parms);
			parms.floorDef = TerrainDef.Named("PavedTile");
			BaseGen.symbolStack.Push("floor", parms);
			parms.wallStuff = ThingDef.Named("BlocksMarble");
			// Pushed with rp rather than parms, so it sees none of the floor or wall overrides set
			// above.
			BaseGen.symbolStack.Push("chargeBatteries", rp);
			BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", parms);
			// Everything spawned below is placed now, before any of the pushed symbols has run.
			Map map = BaseGen.globalSettings.map;
			IntVec3 centerCell = rp.rect.CenterCell;
			// The four climate cells are fixed offsets from the center. With a center of (50, 0,
			// 40) they are (50, 0, 39), (50, 0, 38), (52, 0, 42) and (52, 0, 41).
			IntVec3 intVec = new IntVec3(0, 0, -1);
			IntVec3 intVec2 = new IntVec3(0, 0, -2);
			IntVec3 intVec3 = new IntVec3(2, 0, 2);
			IntVec3 intVec4 = new IntVec3(2, 0, 1);
			// Above 22 degrees gives coolers, below 3 gives heating, and anything from 3 to 22
			// inclusive spawns no climate items. Climate items are spawned with no faction and
			// default rotation, unlike the table entries.
			if (map.mapTemperature.OutdoorTemp > 22f)
			{
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + intVec, map);
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + intVec2, map);
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + intVec3, map);
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + intVec4, map);
			}
			else if (map.mapTemperature.OutdoorTemp < 3f)
			{
				// A null faction is treated like an industrial or higher one and gets electric
				// heaters.
				if (rp.faction == null || rp.faction.def.techLevel >= TechLevel.Industrial)
				{
					GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + intVec, map);
					GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + intVec2, map);
					GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + intVec3, map);
					GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + intVec4, map);
				}
				else
				{
					// Lower-tech factions get fire instead: each of the four cells re-reads the
					// temperature, so at -25 all four are campfires and at -5 all four are torch
					// lamps.
					GenSpawn.Spawn((map.mapTemperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), centerCell + intVec, map);
					GenSpawn.Spawn((map.mapTemperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), centerCell + intVec2, map);
					GenSpawn.Spawn((map.mapTemperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), centerCell + intVec3, map);
					GenSpawn.Spawn((map.mapTemperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), centerCell + intVec4, map);
				}
			}
			// Places each table entry in order at its offset from the center cell.
			for (int i = 0; i < array.Length; i++)
			{
				SpawnDescriptor spawnDescriptor = array[i];
				Thing thing = spawnDescriptor.thing;
				if (thing.HasComp<CompFlickable>() && thing.def.defName != "CommsConsole" && thing.def.defName != "Heater" && thing.def.defName != "StandingLamp" && thing.def.defName == "ElectricCrematorium")
				{
					thing.TryGetComp<CompFlickable>().DoFlick();
				}
				// rp.faction is passed as it is, null included, so the caller decides who owns the
				// furniture.
				thing.SetFaction(rp.faction);
				// Uses the map from BaseGen's global settings, the same one read into map above,
				// with the entry's own rotation.
				GenSpawn.Spawn(thing, centerCell + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot);
			}
			// Either test is enough: the mod's package id or its display name being active enables
			// the extra plumbing.
			if (ModsConfig.IsActive("Dubwise.DubsBadHygiene") || ModLister.HasActiveModWithName("Dubs Bad Hygiene"))
			{
				// Five of these sit in the row at z = 5 from x = 4 to 8, the same row as the food
				// apparatus further left, and the fountain goes near the room's lower-left corner
				// at (-8, -5).
				SpawnDescriptor[] array3 = new SpawnDescriptor[6]
				{
					new SpawnDescriptor
					{
						offset = new IntVec3(4, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ElectricBoiler")),
						rot = Rot4.North
					},
					new SpawnDescriptor
					{
						offset = new IntVec3(5, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ElectricBoiler")),
						rot = Rot4.North
					},
					new SpawnDescriptor
					{
						offset = new IntVec3(6, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("ElectricBoiler")),
						rot = Rot4.North
					},
					new SpawnDescriptor
					{
						offset = new IntVec3(7, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("HotWaterTank")),
						rot = Rot4.North
					},
					new SpawnDescriptor
					{
						offset = new IntVec3(8, 0, 5),
						thing = ThingMaker.MakeThing(ThingDef.Named("HotWaterTank")),
						rot = Rot4.North
					},
					new SpawnDescriptor
					{
						offset = new IntVec3(-8, 0, -5),
						thing = ThingMaker.MakeThing(ThingDef.Named("Fountain"), ThingDef.Named("Steel")),
						rot = Rot4.North
					}
				};
				// Same placement as the main loop, including the faction assignment, but with no
				// flick check on these things.
				for (int j = 0; j < array3.Length; j++)
				{
					SpawnDescriptor spawnDescriptor2 = array3[j];
					Thing thing2 = spawnDescriptor2.thing;
					thing2.SetFaction(rp.faction);
					GenSpawn.Spawn(thing2, centerCell + spawnDescriptor2.offset, BaseGen.globalSettings.map, spawnDescriptor2.rot);
				}
			}
		}
	}
}
