/*
 * Builds a furnished research room at the centre of a base-generation rect. Resolve makes a fixed
 * table of things, each with an offset from rp.rect.CenterCell and a rotation. It then pushes
 * roof, edge-floor, floor and edge-wall symbols onto BaseGen.symbolStack, each with a slightly
 * different copy of the params. Next, the map's outdoor temperature decides whether four coolers,
 * four heaters, four campfires, four torch lamps or nothing go at fixed cells on the centre row,
 * and the table is spawned after that. The pushed symbols only resolve after Resolve returns, so
 * every spawn made here lands before the room's walls, floors and roof exist.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement
{
    /// <summary>
    /// Holds no state of its own; the layout table is rebuilt on each Resolve call, so each room
    /// gets freshly made Thing instances.
    /// </summary>
    public class SymbolResolver_KurinSettlementLab : SymbolResolver
    {
        /// <summary>
        /// Pairs one not-yet-spawned Thing with where and how to place it; the power-plant resolver
        /// declares its own private copy of this same shape.
        /// </summary>
        private struct SpawnDescriptor
        {
            /// <summary>
            /// Offset from the rect's centre cell; y stays 0, so only x and z move the thing.
            /// </summary>
            public IntVec3 offset;

            public Thing thing;

            /// <summary>
            /// Rotation passed to GenSpawn.Spawn; each chair's rotation matches the bench it sits
            /// beside.
            /// </summary>
            public Rot4 rot;
        }

        /// <summary>
        /// Must run inside BaseGen generation, since it reads BaseGen.globalSettings.map and pushes
        /// onto BaseGen.symbolStack. rp.rect needs room for offsets from x -10 to +9 and z -4 to +4
        /// around its centre cell.
        /// </summary>
        public override void Resolve(ResolveParams rp)
        {
            // 37 entries: 1 wooden autodoor, 4 standing lamps, 2 multi-analyzers, 15 steel
            // research benches and 15 wooden chairs. Every chair sits one cell from a bench, on
            // the side toward the room's middle, with the bench's rotation. For example, chair
            // (-7,0,3) West is beside bench (-8,0,3) West, and chair (0,0,0) South is beside bench
            // (0,0,-1) South. All things are created here, before anything is spawned.
            SpawnDescriptor[] array = new SpawnDescriptor[37]
            {
                new SpawnDescriptor
                {
                    // The door is ten cells west of centre and turned East; if the rect's centre
                    // is (110,0,55), the door lands at (100,0,55).
                    offset = new IntVec3(-10, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-4, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(4, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-4, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(4, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-4, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("MultiAnalyzer")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(6, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("MultiAnalyzer")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-8, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-8, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-5, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-5, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(5, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(5, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(8, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(8, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-5, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-2, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(3, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(5, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HiTechResearchBench"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-7, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.West
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-7, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.West
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-5, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-5, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(5, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(5, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(7, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(7, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-4, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.West
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-2, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(3, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(5, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")),
                    rot = Rot4.South
                }
            };
            // ResolveParams is a struct, so this is a copy. Each Push stores the fields as they
            // are at that moment, and later edits to resolveParams don't reach symbols already
            // pushed.
            ResolveParams resolveParams = rp;
            // The stack is last-in first-out, so the four symbols pushed here resolve after
            // Resolve returns, in reverse order: edge walls, then floor, then edge floor, then
            // roof. The roof gets rp unchanged.
            BaseGen.symbolStack.Push("roof", resolveParams);
            // The edge floor gets Concrete. floorDef is then overwritten with SterileTile, which
            // both the floor push and the edge-wall push carry.
            resolveParams.floorDef = TerrainDef.Named("Concrete");
            BaseGen.symbolStack.Push("edgeFloor", resolveParams);
            resolveParams.floorDef = TerrainDef.Named("SterileTile");
            BaseGen.symbolStack.Push("floor", resolveParams);
            // The wall choice depends on whether the medical module is loaded, checked by package
            // id or by display name. Only one of wallThingDef or wallStuff is set; the other keeps
            // whatever rp had.
            if (ModsConfig.IsActive("VanillaExpanded.VFEMedical") || ModLister.HasActiveModWithName("Vanilla Furniture Expanded - Medical Module"))
            {
                // A dedicated wall def, with no stuff set here.
                resolveParams.wallThingDef = ThingDef.Named("VFEM_Wall_Sterile");
            }
            else
            {
                // Marble blocks become the stuff for whichever wall def the edge-wall symbol uses.
                resolveParams.wallStuff = ThingDef.Named("BlocksMarble");
            }

            // This symbol receives SterileTile as floorDef plus the wall setting chosen just
            // above.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", resolveParams);
            Map map = BaseGen.globalSettings.map;
            // Every offset, for both the table entries and the four climate cells, is added to
            // this one cell.
            IntVec3 centerCell = rp.rect.CenterCell;
            // These four cells lie on the centre row at x -3, -1, 8 and 9. With centre (110,0,55)
            // they are (107,0,55), (109,0,55), (118,0,55) and (119,0,55).
            IntVec3 offset = new IntVec3(-3, 0, 0);
            IntVec3 offset2 = new IntVec3(-1, 0, 0);
            IntVec3 offset3 = new IntVec3(8, 0, 0);
            IntVec3 offset4 = new IntVec3(9, 0, 0);
            // Above 22 the room gets coolers, below 3 it gets heating, and from 3 to 22 inclusive
            // nothing is placed. For example, 25 gives four passive coolers and 10 gives none.
            if (map.mapTemperature.OutdoorTemp > 22f)
            {
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + offset, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + offset2, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + offset3, map);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), centerCell + offset4, map);
            }
            else if (map.mapTemperature.OutdoorTemp < 3f)
            {
                // A null faction counts as advanced enough for electric heaters; otherwise the
                // faction def's tech level must be Industrial or higher.
                if (rp.faction == null || rp.faction.def.techLevel >= TechLevel.Industrial)
                {
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + offset, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + offset2, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + offset3, map);
                    GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater")), centerCell + offset4, map);
                }
                else
                {
                    // Lower-tech factions get fire: a campfire below -20, otherwise a torch lamp.
                    // For example, -25 gives four campfires and 0 gives four torch lamps. The
                    // temperature is read again for each of the four calls. These climate things
                    // are spawned with no faction set and default rotation, unlike the table
                    // entries.
                    GenSpawn.Spawn((map.mapTemperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), centerCell + offset, map);
                    GenSpawn.Spawn((map.mapTemperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), centerCell + offset2, map);
                    GenSpawn.Spawn((map.mapTemperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), centerCell + offset3, map);
                    GenSpawn.Spawn((map.mapTemperature.OutdoorTemp < -20f) ? ThingMaker.MakeThing(ThingDef.Named("Campfire")) : ThingMaker.MakeThing(ThingDef.Named("TorchLamp")), centerCell + offset4, map);
                }
            }

            // Table entries spawn in array order, after the climate things.
            for (int i = 0; i < array.Length; i++)
            {
                SpawnDescriptor spawnDescriptor = array[i];
                Thing thing = spawnDescriptor.thing;
                // Any entry that has a CompFlickable, apart from those two defNames, gets DoFlick
                // once before spawning, which toggles its switch from the state it was made with.
                // Standing lamps keep their default state.
                if (thing.HasComp<CompFlickable>() && thing.def.defName != "Heater" && thing.def.defName != "StandingLamp")
                {
                    thing.TryGetComp<CompFlickable>().DoFlick();
                }

                // The faction is set before spawning, so each thing enters the map already owned
                // by rp.faction, which may be null.
                thing.SetFaction(rp.faction);
                // WipeMode.Vanish removes whatever already occupies the footprint. The map is read
                // again from globalSettings, which is the same map used above.
                GenSpawn.Spawn(thing, centerCell + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot, WipeMode.Vanish, respawningAfterLoad: false, forbidLeavings: false);
            }
        }
    }
}
