/*
 * Lays out a hydroponics room inside a generated settlement, placing everything at fixed offsets
 * from the center cell of the rect it is given. Resolve first builds a table of ready-made things
 * with their offsets and rotations. It then pushes roof, floor and wall symbols onto the BaseGen
 * stack and spawns climate buildings chosen by outdoor temperature and faction tech level. After
 * that it flicks and spawns the table's things and, if a certain mod is active, pushes a refuel
 * symbol. Pushed symbols resolve only after Resolve returns, so everything spawned here is on the
 * map before those symbols resolve.
 */
using RimWorld;
using Verse;
using Verse.AI;
using Verse.AI.Group;
using RimWorld.BaseGen;
using Verse.Sound;

namespace KurinDeluxeEditionSettlement
{
    /// <summary>
    /// BaseGen resolver for the hydroponics room; all its work happens in Resolve, which both
    /// spawns things directly and schedules further symbols on the shared BaseGen.symbolStack.
    /// </summary>
    public class SymbolResolver_KurinSettlementHydroponics : SymbolResolver
    {
        /// <summary>
        /// One planned placement: a thing that already exists but is not yet spawned, where it goes
        /// relative to the room's center, and how it is rotated.
        /// </summary>
        private struct SpawnDescriptor
        {
            /// <summary>
            /// Offset from resolveParams.rect.CenterCell; only x and z are used, y stays 0.
            /// </summary>
            public IntVec3 offset;
            /// <summary>
            /// Made by ThingMaker when the table is built, so each entry holds its own instance and
            /// spawning it uses up that entry.
            /// </summary>
            public Thing thing;
            /// <summary>
            /// Rotation passed to GenSpawn.Spawn for this thing.
            /// </summary>
            public Rot4 rot;
        }

        /// <summary>
        /// Builds the room by combining immediate spawns with symbols pushed for later resolution;
        /// rp.rect sets where the room is and rp.faction becomes the owner of the table's things.
        /// </summary>
        public override void Resolve(RimWorld.BaseGen.ResolveParams rp)
        {
            // Every thing in the table is created here, before any spawning or temperature check,
            // so all of them exist even though the flick and faction steps come later in the loop.
            // Entries are not checked against each other or the rect, so offsets must be kept
            // apart and inside the walls by hand. Basins stand in columns at x = -8, -4, 0 and 4
            // from z = -5 to 5; around the sun lamp rows at z = ±1 some basins move to x = -3 or 2
            // and some cells stay empty.
            var hydroponicsSpawnDescriptors = new SpawnDescriptor[]
            {
                // Doors
                new()
                {
                    // With center (50, 0, 50) this door lands at (60, 0, 50), facing East, made of
                    // wood; the shelves just inside it at x = 7 use steel.
                    offset = new(10, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
                    rot = Rot4.East
                },
                // Shelves
                new()
                {
                    offset = new(7, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new()
                {
                    offset = new(7, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                // Sun Lamps
                new()
                {
                    offset = new(-5, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("SunLamp")),
                    rot = Rot4.North
                },
                new()
                {
                    offset = new(-5, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("SunLamp")),
                    rot = Rot4.North
                },
                new()
                {
                    offset = new(0, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("SunLamp")),
                    rot = Rot4.North
                },
                new()
                {
                    offset = new(0, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("SunLamp")),
                    rot = Rot4.North
                },
                new()
                {
                    offset = new(5, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("SunLamp")),
                    rot = Rot4.North
                },
                new()
                {
                    offset = new(5, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("SunLamp")),
                    rot = Rot4.North
                },
                // Plant Trays
                new()
                {
                    offset = new(-8, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-8, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-8, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-8, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-8, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-8, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-8, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-8, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-8, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-8, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-8, 0, -5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-4, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-4, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-4, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-4, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-3, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-4, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-3, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-4, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-4, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-4, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(-4, 0, -5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },

                new()
                {
                    offset = new(0, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(0, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(0, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(0, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(2, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(0, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(2, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(0, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(0, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(0, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(0, 0, -5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(4, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(4, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(4, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(4, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(4, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(4, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(4, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(4, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },
                new()
                {
                    offset = new(4, 0, -5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.East
                },

                new()
                {
                    offset = new(7, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.North
                },
                new()
                {
                    offset = new(8, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.North
                },
                new()
                {
                    offset = new(9, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.North
                },
                new()
                {
                    offset = new(7, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.North
                },
                new()
                {
                    offset = new(8, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.North
                },
                new()
                {
                    offset = new(9, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HydroponicsBasin")),
                    rot = Rot4.North
                },

            };

            // Working parameters start from rp; floorDef and wallStuff are changed before each
            // push, so every pushed symbol gets the values set up to that point.
            RimWorld.BaseGen.ResolveParams resolveParams = rp;

            // Pushed first, so roofing resolves last of this method's symbols, once the stack has
            // handled walls and floors.
            BaseGen.symbolStack.Push("roof", resolveParams);

            resolveParams.floorDef = TerrainDef.Named("Concrete");
            // Concrete along the edge cells of the rect.
            BaseGen.symbolStack.Push("edgeFloor", resolveParams);

                        resolveParams.floorDef = TerrainDef.Named("Concrete");
                        // Concrete for the floor symbol as well, so edge and interior use the same
                        // terrain.
                        BaseGen.symbolStack.Push("floor", resolveParams);

            resolveParams.wallStuff = ThingDef.Named("BlocksMarble");
            // Marble blocks become the wall material; this symbol is pushed after the floors, so
            // it resolves before them.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", resolveParams);

            // Spawns below go straight to this map and cell, right now, not through the stack.
            Map map = BaseGen.globalSettings.map;
            // Origin for every offset in this method; moving the rect moves the whole layout with
            // it.
            IntVec3 center = resolveParams.rect.CenterCell;

            // Four climate cells, at x = 8 and 9 on each side of z = 0, between the shelves at x =
            // 7 and the door at x = 10, and clear of every table entry.
            var firepitOffset1 = new IntVec3(8, 0, 1);
            var firepitOffset2 = new IntVec3(9, 0, 1);
            var firepitOffset3 = new IntVec3(8, 0, -1);
            var firepitOffset4 = new IntVec3(9, 0, -1);

            // The outdoor temperature, read once per branch, picks the climate buildings: above 22
            // gives coolers, below 3 gives heating, and from 3 to 22 inclusive nothing is spawned
            // in these four cells. For example, at 25 four passive coolers appear.
            if (map.mapTemperature.OutdoorTemp > 22f)
            {
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + firepitOffset1, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + firepitOffset2, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + firepitOffset3, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + firepitOffset4, map);
            }
            else if (map.mapTemperature.OutdoorTemp < 3f)
            {
                // Heaters are used when there is no faction or the faction is Industrial or
                // higher; any lower tech level gets fuel-burning light sources instead.
                if ((rp.faction == null) || (rp.faction.def.techLevel >= TechLevel.Industrial))
                {
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + firepitOffset1, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + firepitOffset2, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + firepitOffset3, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + firepitOffset4, map);
                }
                else
                {
                    // For a low-tech faction at 0 degrees each cell gets a torch lamp; at -30
                    // (below -20) each cell gets a campfire. The same condition is checked again
                    // for each of the four cells.
                    GenSpawn.Spawn(
                    (map.mapTemperature.OutdoorTemp < -20f)
                        ? ThingMaker.MakeThing(ThingDef.Named("Campfire"))
                        : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")),
                    center + firepitOffset1, map);

                    // Second cell, same campfire or torch lamp choice as the first.
                    GenSpawn.Spawn(
                    (map.mapTemperature.OutdoorTemp < -20f)
                        ? ThingMaker.MakeThing(ThingDef.Named("Campfire"))
                        : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")),
                    center + firepitOffset2, map);

                    // Third cell, same choice again.
                    GenSpawn.Spawn(
                    (map.mapTemperature.OutdoorTemp < -20f)
                        ? ThingMaker.MakeThing(ThingDef.Named("Campfire"))
                        : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")),
                    center + firepitOffset3, map);

                    // Fourth cell, same choice again.
                    GenSpawn.Spawn(
                    (map.mapTemperature.OutdoorTemp < -20f)
                        ? ThingMaker.MakeThing(ThingDef.Named("Campfire"))
                        : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")),
                    center + firepitOffset4, map);
                }
            }

            // Spawns the table in order, after the climate buildings, at center + offset with each
            // entry's rotation.
            foreach (SpawnDescriptor spawnDescriptor in hydroponicsSpawnDescriptors)
            {
                Thing thing = spawnDescriptor.thing;
                // Things that carry a flick comp get DoFlick called once before they are spawned,
                // which changes their switch state from what ThingMaker gave them; things without
                // the comp skip this.
                if (thing.HasComp<CompFlickable>() && thing.def.defName != "Heater" && thing.def.defName != "StandingLamp")
                {
                    thing.TryGetComp<CompFlickable>().DoFlick();
                }
                // Ownership comes from rp.faction, not from the working parameters, and may be
                // null, in which case the thing is spawned with no faction.
                thing.SetFaction(rp.faction);
                // Same map as the local map variable above; the entry's rotation is passed here.
                // With center (50, 0, 50), the basin at offset (-8, 0, 5) goes to (42, 0, 55)
                // facing East.
                GenSpawn.Spawn(thing, center + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot);
            }

            // Either the package id or the display name check is enough to trigger the extra push.
            if (ModsConfig.IsActive("Dubwise.DubsBadHygiene") || ModLister.HasActiveModWithName("Dubs Bad Hygiene"))
            {
                // Pushed last, so refuel resolves first among this method's symbols, after all
                // spawns above and before walls, floors and roof; it gets the working parameters
                // with concrete floor and marble walls already set.
                BaseGen.symbolStack.Push("refuel", resolveParams);
            }
        }
    }
}
