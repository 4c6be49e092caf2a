/*
 * Furnishes a garage room for a generated settlement around the centre cell of the resolve
 * rectangle. Resolve queues roof, concrete floor and marble edge walls as further symbols, then
 * places the contents itself: climate items chosen by outdoor temperature, a fixed door, shelves
 * and lamps, and vehicle fixtures when Vanilla Vehicles Expanded is active. All positions are
 * fixed offsets from the centre cell.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement;

public class SymbolResolver_KurinSettlementGarage : SymbolResolver
{
    /// <summary>
    /// Pairs an already made thing with its offset from the centre cell and its rotation, so a
    /// layout can be written as one table and spawned by a single loop.
    /// </summary>
    private struct SpawnDescriptor
    {
        public IntVec3 offset;

        public Thing thing;

        public Rot4 rot;
    }

    public override void Resolve(ResolveParams rp)
    {
        // Each thing is made here, before spawning. For example, with centre (50,0,50), offset
        // (-10,0,-4) places the door at (40,0,46).
        SpawnDescriptor[] array = new SpawnDescriptor[5]
        {
            new()
            {
                offset = new IntVec3(-10, 0, -4),
                thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
                rot = Rot4.East
            },
            new()
            {
                offset = new IntVec3(-9, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-7, 0, -5),
                thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-9, 0, -3),
                thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-9, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                rot = Rot4.North
            }
        };
        // ResolveParams is a struct, so parms is a copy, and setting floorDef and wallStuff below
        // leaves rp unchanged. Each Push stores parms as it stands, so the floor symbol gets
        // Concrete and only the wall symbol and later pushes get marble.
        ResolveParams parms = rp;
        // Pushed symbols are only queued; they run after Resolve returns, not before the spawns
        // below.
        BaseGen.symbolStack.Push("roof", parms);
        parms.floorDef = TerrainDef.Named("Concrete");
        BaseGen.symbolStack.Push("floor", parms);
        parms.wallStuff = ThingDef.Named("BlocksMarble");
        BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", parms);
        Map map = BaseGen.globalSettings.map;
        IntVec3 center = rp.rect.CenterCell;
        // The four climate cells form a row at z = -5 from the centre, x from -5 to -2.
        IntVec3 intVec = new IntVec3(-5, 0, -5);
        IntVec3 intVec2 = new IntVec3(-4, 0, -5);
        IntVec3 intVec3 = new IntVec3(-3, 0, -5);
        IntVec3 intVec4 = new IntVec3(-2, 0, -5);
        // Between 3 and 22 degrees inclusive, neither branch runs and no climate items are placed.
        // At 30 degrees, four passive coolers are placed.
        if (map.mapTemperature.OutdoorTemp > 22f)
        {
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + intVec, map);
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + intVec2, map);
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + intVec3, map);
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + intVec4, map);
        }
        else if (map.mapTemperature.OutdoorTemp < 3f)
        {
            // A null faction counts as high tech and gets heaters. At -25 degrees, a faction below
            // Spacer gets campfires; at 0 degrees it gets torch lamps.
            if (rp.faction == null || rp.faction.def.techLevel >= TechLevel.Spacer)
            {
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + intVec, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + intVec2, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + intVec3, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + intVec4, map);
            }
            else
            {
                GenSpawn.Spawn((map.mapTemperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), center + intVec, map);
                GenSpawn.Spawn((map.mapTemperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), center + intVec2, map);
                GenSpawn.Spawn((map.mapTemperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), center + intVec3, map);
                GenSpawn.Spawn((map.mapTemperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), center + intVec4, map);
            }
        }
        for (int i = 0; i < array.Length; i++)
        {
            SpawnDescriptor spawn = array[i];
            // rp.faction may be null, and that null is what each thing receives here.
            spawn.thing.SetFaction(rp.faction);
            GenSpawn.Spawn(spawn.thing, center + spawn.offset, BaseGen.globalSettings.map, spawn.rot);
        }
        // The mod is detected either by package id or by display name. Returning here leaves the
        // garage without vehicle fixtures, and the VVE_ defs below are only looked up once the
        // check passes.
        if (!ModsConfig.IsActive("OskarPotocki.VanillaVehiclesExpanded") && !ModLister.HasActiveModWithName("Vanilla Vehicles Expanded"))
        {
            return;
        }
        // Large steel garage doors sit at x = -10, 10 and 13 from the centre, facing west or east.
        // The other offsets place the bench, chair, cabinets, a lamp and the fuel pump inside.
        SpawnDescriptor[] array3 = new SpawnDescriptor[9]
        {
            new()
            {
                offset = new IntVec3(-7, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("VVE_GarageBench")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-7, 0, 3),
                thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-4, 0, 5),
                thing = ThingMaker.MakeThing(ThingDef.Named("VVE_GarageCabinet")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-4, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("VVE_GarageCabinet")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-10, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("VVE_GarageDoorLarge"), ThingDef.Named("Steel")),
                rot = Rot4.West
            },
            new()
            {
                offset = new IntVec3(10, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("VVE_GarageDoorLarge"), ThingDef.Named("Steel")),
                rot = Rot4.East
            },
            new()
            {
                offset = new IntVec3(13, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("VVE_GarageDoorLarge"), ThingDef.Named("Steel")),
                rot = Rot4.East
            },
            new()
            {
                offset = new IntVec3(0, 0, 1),
                thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                rot = Rot4.North
            },
            new()
            {
                offset = new IntVec3(-1, 0, 4),
                thing = ThingMaker.MakeThing(ThingDef.Named("VVE_RefuelingPump")),
                rot = Rot4.North
            }
        };
        // parms still carries the concrete floor and marble wall stuff set above when it is handed
        // to the refuel symbol.
        BaseGen.symbolStack.Push("refuel", parms);
        for (int j = 0; j < array3.Length; j++)
        {
            SpawnDescriptor spawn2 = array3[j];
            spawn2.thing.SetFaction(rp.faction);
            GenSpawn.Spawn(spawn2.thing, center + spawn2.offset, BaseGen.globalSettings.map, spawn2.rot);
        }
    }
}
