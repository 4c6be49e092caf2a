/*
 * Lays out a furnished hospital room for a settlement during RimWorld base generation. Resolve
 * pushes roof, edge floor, floor and edge-wall symbols onto BaseGen's symbol stack, so they
 * resolve after this method returns. It then spawns climate devices and furniture at once, at
 * fixed offsets from the rect's center cell. Which climate device appears depends on outdoor
 * temperature and faction tech level. Sterile walls and extra medical facilities appear only when
 * a particular medical mod is detected.
 */
using System.Runtime.CompilerServices;
using RimWorld;
using RimWorld.BaseGen;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace KurinDeluxeEditionSettlement;

/// <summary>
/// Offsets run from -5 to 5 on both axes, so the layout covers an 11 by 11 block centered on
/// rp.rect.CenterCell, whatever the rect's actual size.
/// </summary>
public class SymbolResolver_KurinSettlementHospital : SymbolResolver
{
	/// <summary>
	/// One placement: where to spawn, what to spawn and which way it faces.
	/// </summary>
	private struct SpawnDescriptor
	{
		/// <summary>
		/// Relative to the rect's center cell. Every entry shown keeps y at 0.
		/// </summary>
		public IntVec3 offset;

		/// <summary>
		/// Created when the array is built, before any spawning happens.
		/// </summary>
		public Thing thing;

		public Rot4 rot;
	}

	public override void Resolve(ResolveParams rp)
	{
		// Holds 30 entries: 3 doors, 2 lamps, 3 monitors, 4 shelves and 18 beds. The beds form two
		// columns of 9, at x=-1 facing west and x=1 facing east, at z = 5, 4, 3, 1, 0, -1, -3, -4,
		// -5. The rows at z=2 and z=-2 are left free for the lamps and shelves.
		SpawnDescriptor[] array = new SpawnDescriptor[30]
		{
			new SpawnDescriptor
			{
				// Example: with a center cell of (50,0,50), this door spawns at (55,0,55).
				offset = new IntVec3(5, 0, 5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
				rot = Rot4.East
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(5, 0, -5),
				thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
				rot = Rot4.East
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(-5, 0, 0),
				thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
				rot = Rot4.East
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(0, 0, 2),
				thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
				rot = Rot4.North
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(0, 0, -2),
				thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
				rot = Rot4.North
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(0, 0, 4),
				thing = ThingMaker.MakeThing(ThingDef.Named("VitalsMonitor")),
				rot = Rot4.South
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(0, 0, 0),
				thing = ThingMaker.MakeThing(ThingDef.Named("VitalsMonitor")),
				rot = Rot4.South
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(0, 0, -4),
				thing = ThingMaker.MakeThing(ThingDef.Named("VitalsMonitor")),
				rot = Rot4.South
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(-1, 0, 2),
				thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
				rot = Rot4.South
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(2, 0, 2),
				thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
				rot = Rot4.South
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(-1, 0, -2),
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
				offset = new IntVec3(-1, 0, 5),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.West
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(-1, 0, 4),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.West
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(-1, 0, 3),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.West
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(-1, 0, 1),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.West
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(-1, 0, 0),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.West
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(-1, 0, -1),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.West
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(-1, 0, -3),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.West
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(-1, 0, -4),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.West
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(-1, 0, -5),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.West
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(1, 0, 5),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.East
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(1, 0, 4),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.East
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(1, 0, 3),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.East
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(1, 0, 1),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.East
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(1, 0, 0),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.East
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(1, 0, -1),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.East
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(1, 0, -3),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.East
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(1, 0, -4),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.East
			},
			new SpawnDescriptor
			{
				offset = new IntVec3(1, 0, -5),
				thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
				rot = Rot4.East
			}
		};
		// ResolveParams is a struct, so this is a copy, and each Push stores the values current at
		// that moment. The roof gets rp unchanged and the edge floor gets Concrete. The floor gets
		// SterileTile, and the walls get SterileTile plus the wall setting chosen below.
		ResolveParams resolveParams = rp;
		// The stack is last in, first out, so these four symbols run in reverse push order once
		// control returns to BaseGen.
		BaseGen.symbolStack.Push("roof", resolveParams);
		resolveParams.floorDef = TerrainDef.Named("Concrete");
		BaseGen.symbolStack.Push("edgeFloor", resolveParams);
		resolveParams.floorDef = TerrainDef.Named("SterileTile");
		BaseGen.symbolStack.Push("floor", resolveParams);
		// The mod counts as present if it is found by package id or by display name.
		if (ModsConfig.IsActive("VanillaExpanded.VFEMedical") || ModLister.HasActiveModWithName("Vanilla Furniture Expanded - Medical Module"))
		{
			// Only the wall def changes here; wallStuff keeps whatever rp carried.
			resolveParams.wallThingDef = ThingDef.Named("VFEM_Wall_Sterile");
		}
		else
		{
			// Without the mod, only the wall material is set, to marble blocks.
			resolveParams.wallStuff = ThingDef.Named("BlocksMarble");
		}
		// This custom symbol is handled by another resolver registered under this name.
		BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", resolveParams);
		// Everything from here on is spawned immediately rather than queued on the stack.
		Map map = BaseGen.globalSettings.map;
		IntVec3 centerCell = rp.rect.CenterCell;
		// Two climate slots at the west side, mirrored north and south: (-4,0,5) and (-4,0,-5).
		IntVec3 intVec = new IntVec3(-4, 0, 5);
		IntVec3 intVec2 = new IntVec3(-4, 0, -5);
		// Above 22 degrees, coolers are placed. Below 3 degrees, heaters or fires are placed. From
		// 3 to 22 inclusive, neither slot gets anything.
		if (map.mapTemperature.OutdoorTemp > 22f)
		{
			GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + intVec, map);
			GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + intVec2, map);
		}
		else if (map.mapTemperature.OutdoorTemp < 3f)
		{
			// A null faction is treated like an industrial or higher faction and gets heaters.
			if (rp.faction == null || rp.faction.def.techLevel >= TechLevel.Industrial)
			{
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + intVec, map);
				GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + intVec2, map);
			}
			else
			{
				// At -20 or below a campfire is placed, otherwise a torch lamp. For example, -25
				// yields a campfire and -5 a torch lamp.
				GenSpawn.Spawn((!(map.mapTemperature.OutdoorTemp < -20f)) ? ThingMaker.MakeThing(ThingDef.Named("TorchLamp")) : ThingMaker.MakeThing(ThingDef.Named("Campfire")), centerCell + intVec, map);
				GenSpawn.Spawn((!(map.mapTemperature.OutdoorTemp < -20f)) ? ThingMaker.MakeThing(ThingDef.Named("TorchLamp")) : ThingMaker.MakeThing(ThingDef.Named("Campfire")), centerCell + intVec2, map);
			}
		}
		// Spawns the base layout in array order. The climate devices above are spawned first and
		// receive no faction.
		for (int i = 0; i < array.Length; i++)
		{
			SpawnDescriptor spawnDescriptor = array[i];
			Thing thing = spawnDescriptor.thing;
			// The faction is assigned before spawning, so each piece belongs to rp.faction once it
			// is on the map.
			thing.SetFaction(rp.faction);
			GenSpawn.Spawn(thing, centerCell + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot);
		}
		// Repeats the mod check from the wall choice, so sterile walls and these facilities appear
		// together.
		if (ModsConfig.IsActive("VanillaExpanded.VFEMedical") || ModLister.HasActiveModWithName("Vanilla Furniture Expanded - Medical Module"))
		{
			// Five IV drips sit at (-3,0), (±3,4) and (±3,-4), just outside the bed columns. One
			// vitals centre sits at (4,0) facing west.
			SpawnDescriptor[] array3 = new SpawnDescriptor[6]
			{
				new SpawnDescriptor
				{
					offset = new IntVec3(-3, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("Facility_IVDrip")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-3, 0, 4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Facility_IVDrip")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(3, 0, 4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Facility_IVDrip")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(-3, 0, -4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Facility_IVDrip")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(3, 0, -4),
					thing = ThingMaker.MakeThing(ThingDef.Named("Facility_IVDrip")),
					rot = Rot4.North
				},
				new SpawnDescriptor
				{
					offset = new IntVec3(4, 0, 0),
					thing = ThingMaker.MakeThing(ThingDef.Named("Facility_VitalsCentre")),
					rot = Rot4.West
				}
			};
			// Uses the same faction-then-spawn steps as the base layout loop.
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
