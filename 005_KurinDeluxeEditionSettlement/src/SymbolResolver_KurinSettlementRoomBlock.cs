/*
 * Lays out a walled, partitioned barracks block for a settlement during RimWorld base generation,
 * centred on the rect it is given. Resolve queues roof, floors and edge walls on BaseGen's symbol
 * stack for later resolution. It then spawns climate items and fixed furniture directly onto the
 * map at offsets from the rect's centre cell. The outdoor temperature decides whether coolers,
 * heaters or fires are added, and the faction's tech level picks between heaters and fires. Every
 * descriptor-built thing is given the params' faction before it is spawned.
 */
using Verse;
using System.Linq;
using RimWorld;
using RimWorld.BaseGen;

namespace KurinDeluxeEditionSettlement
{
    /// <summary>
    /// As a SymbolResolver subclass its single override, Resolve, does all the work using only
    /// locals, so nothing carries over from one call to the next.
    /// </summary>
    public class SymbolResolver_KurinSettlementRoomBlock : SymbolResolver
    {
        /// <summary>
        /// One fixed placement: a cell offset from the rect's centre cell, an already-made Thing,
        /// and the rotation to spawn it with. It is filled and read only inside Resolve.
        /// </summary>
        private struct SpawnDescriptor
        {
            /// <summary>
            /// Added to rp.rect.CenterCell. Every entry keeps y at 0, so only x (east-west) and z
            /// (north-south) shift the position.
            /// </summary>
            public IntVec3 offset;
            /// <summary>
            /// Created by ThingMaker while the array is built, so each call to Resolve makes fresh
            /// instances. It is not placed on the map until the final loop.
            /// </summary>
            public Thing thing;
            /// <summary>
            /// Doors and walls use North; beds and end tables use South.
            /// </summary>
            public Rot4 rot;
        }
        /// <summary>
        /// Works in two phases: pushes onto the symbol stack, which BaseGen resolves after this
        /// method returns, and immediate GenSpawn calls. Because the stack is last-in-first-out,
        /// the edge walls pushed last resolve first and the roof pushed first resolves last. The
        /// things spawned directly here are on the map before any of the pushed symbols run.
        /// </summary>
        public override void Resolve(ResolveParams rp)
        {
            // Layout table of 54 entries: 10 wooden doors, 24 marble walls, 10 wooden beds and 10
            // wooden end tables. Offsets span x from -9 to 9 and z from -4 to 4, so the rect must
            // reach that far from its centre cell, or pieces land outside it. Inner walls in
            // columns x = -6, -2, 2, 6 fill z = 1..3 and z = -3..-1, leaving row z = 0 open. They
            // split each half into five 3-wide bays, each with a door, an end table and a bed.
            // Example: the bay between walls -6 and -2 covers x -5..-3, with the door at -5, the
            // end table at -4 and the bed at -3.
            SpawnDescriptor[] spawnDescriptors = new SpawnDescriptor[]
            {
                //Kurin Barracks Deluxe
                new SpawnDescriptor() 
                {
                    // Doors sit on rows z = -4 and z = 4 at x = -9, -5, -1, 3, 7, which is the
                    // first column of each bay. Example: with centre cell (50,0,50) this door
                    // spawns at (41,0,46).
                    offset = new IntVec3(-9, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-5, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-1, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(3, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(7, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-9, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-5, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-1, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(3, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(7, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(6, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(6, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(6, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(6, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(6, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(6, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(2, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(2, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(2, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(2, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(2, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(2, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-2, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-2, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-2, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-2, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-2, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-2, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-6, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-6, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-6, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-6, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-6, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-6, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-7, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-3, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(1, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(5, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(9, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-7, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-3, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(1, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(5, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(9, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Bed"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-8, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-4, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(0, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(4, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(8, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-8, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(-4, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(0, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(4, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor()
                {
                    offset = new IntVec3(8, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("EndTable"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
            }; //Close spawn descriptors
            //Let's do the Kurin barracks first of all
            ResolveParams resolveParams = rp;
            // The roof is pushed first, so BaseGen resolves it last, after the walls and both
            // floor symbols.
            BaseGen.symbolStack.Push("roof", resolveParams);
            // floor is pushed after edgeFloor, so it resolves before it. Concrete from edgeFloor
            // is therefore the last floor laid on whatever cells edgeFloor covers.
            resolveParams.floorDef = TerrainDef.Named("Concrete");
            BaseGen.symbolStack.Push("edgeFloor", resolveParams);
            // Picks one carpet terrain at random for the whole barracks from every loaded
            // TerrainDef whose IsCarpet is true. This relies on at least one such def being
            // loaded.
            resolveParams.floorDef = DefDatabase<TerrainDef>.AllDefsListForReading.Where((TerrainDef x) => x.IsCarpet).RandomElement();
            BaseGen.symbolStack.Push("floor", resolveParams);
            // wallStuff is set just before the edge-wall push, which is the first of the four
            // pushes to resolve. The name pushed must match a resolver that BaseGen can find.
            resolveParams.wallStuff = ThingDef.Named("BlocksMarble");
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", resolveParams);
            // The map comes from BaseGen's global settings, not from rp; the final loop reads the
            // same field again.
            Map map = BaseGen.globalSettings.map;
            // Every offset below, and every descriptor offset, is added to this cell.
            IntVec3 center = rp.rect.CenterCell;
            // Climate slots, one per bay, at x = -7, -3, 1, 5, 9 on rows z = -3 and z = 1, in the
            // same columns as the beds. Example: with centre (50,0,50), offset1 gives (43,0,47)
            // and offset10 gives (59,0,51).
            IntVec3 offset1 = new IntVec3(-7, 0, -3);
            IntVec3 offset2 = new IntVec3(-3, 0, -3);
            IntVec3 offset3 = new IntVec3(1, 0, -3);
            IntVec3 offset4 = new IntVec3(5, 0, -3);
            IntVec3 offset5 = new IntVec3(9, 0, -3);
            IntVec3 offset6 = new IntVec3(-7, 0, 1);
            IntVec3 offset7 = new IntVec3(-3, 0, 1);
            IntVec3 offset8 = new IntVec3(1, 0, 1);
            IntVec3 offset9 = new IntVec3(5, 0, 1);
            IntVec3 offset10 = new IntVec3(9, 0, 1);
            // Read once during generation, so the outdoor temperature at this moment fixes which
            // climate things this barracks gets.
            float temperature = map.mapTemperature.OutdoorTemp;
            //If we need to cool the barracks, the "Passive coolers" are placed on the bottom rail, avoid hitting the windows.
            if (temperature > 22) //For now we are setting the absolute minimum cooling temperature at 22 degrees celsius.
            {

                // Above 22 degrees each of the ten slots gets a PassiveCooler, made without stuff.
                // Example: at 25 degrees all ten are placed, and no heater or fire is considered.
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + offset1, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + offset2, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + offset3, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + offset4, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + offset5, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + offset6, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + offset7, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + offset8, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + offset9, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), center + offset10, map);
            }
            else if (temperature < 3)
            {
                // This branch is reached only below 3 degrees. From 3 through 22 inclusive neither
                // branch runs and the ten slots stay empty. A null faction counts as able to use
                // heaters, as does any faction at Industrial tech level or above.
                if ((rp.faction == null) || (rp.faction.def.techLevel >= TechLevel.Industrial))
                {
                    // Ten Heaters go in when the faction is Industrial or higher or is absent.
                    // Example: at -10 degrees with a null faction, every slot gets a heater.
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + offset1, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + offset2, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + offset3, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + offset4, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + offset5, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + offset6, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + offset7, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + offset8, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + offset9, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), center + offset10, map);
                }
                else
                {
                    // Lower-tech factions get fire instead: a Campfire below -20 degrees,
                    // otherwise a TorchLamp. The test is repeated per slot, but the temperature is
                    // the same each time, so all ten match. Example: a Neolithic faction gets ten
                    // campfires at -30 degrees and ten torch lamps at -10.
                    GenSpawn.Spawn(temperature < -20 ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), center + offset1, map);
                    GenSpawn.Spawn(temperature < -20 ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), center + offset2, map);
                    GenSpawn.Spawn(temperature < -20 ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), center + offset3, map);
                    GenSpawn.Spawn(temperature < -20 ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), center + offset4, map);
                    GenSpawn.Spawn(temperature < -20 ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), center + offset5, map);
                    GenSpawn.Spawn(temperature < -20 ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), center + offset6, map);
                    GenSpawn.Spawn(temperature < -20 ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), center + offset7, map);
                    GenSpawn.Spawn(temperature < -20 ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), center + offset8, map);
                    GenSpawn.Spawn(temperature < -20 ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), center + offset9, map);
                    GenSpawn.Spawn(temperature < -20 ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), center + offset10, map);
                }
            }
            // Runs after the climate things are placed and spawns every descriptor in table order,
            // doors first and end tables last.
            SpawnDescriptor[] array = spawnDescriptors;
            for (int i = 0; i < array.Length; i++)
            {
                SpawnDescriptor spawnDescriptor = array[i];
                Thing thing = spawnDescriptor.thing;
                // Only descriptor things receive rp.faction here, and a null faction is passed
                // through as it is. The coolers, heaters and fires above are spawned with no
                // SetFaction call.
                thing.SetFaction(rp.faction);
                // Uses each descriptor's own rotation and WipeMode.Vanish, so anything already in
                // the target cells vanishes instead of being pushed aside. The map is read again
                // from BaseGen.globalSettings, the same source used for the climate spawns.
                GenSpawn.Spawn(thing, center + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot, WipeMode.Vanish, respawningAfterLoad: false, forbidLeavings: false);
            }
        }
    }
}
