/*
 * Builds a prison infirmary room inside rp.rect for a generated settlement. Resolve queues roof,
 * edge floor, floor and wall symbols on the BaseGen stack. It then spawns furniture directly onto
 * the map at fixed offsets from the rect's center cell: two autodoors, standing lamps, vitals
 * monitors, shelves and eighteen hospital beds marked for prisoners. It also spawns a pair of
 * climate devices chosen by outdoor temperature and faction tech level. When the Vanilla Furniture
 * Expanded medical module is detected, the walls use a sterile wall def and IV drips and a vitals
 * centre are added, and every item apart from the climate devices is given rp.faction.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement
{
    /// <summary>
    /// Room resolver whose whole layout is hard-coded as offsets from the rect's center.
    /// </summary>
    public class SymbolResolver_KurinSettlementHospitalJail : SymbolResolver
    {
        /// <summary>
        /// Offsets reach from -5 to 4 on x and from -5 to 5 on z, and nothing here compares them
        /// with rp.rect, so a rect smaller than that puts items outside it.
        /// </summary>
        public override void Resolve(ResolveParams rp)
        {
            // All 29 things are created here, up front, with their stuff (wood logs for the doors,
            // steel for shelves and beds), and are only placed by the loop further down. Beds form
            // two columns, at x = -1 facing west and x = 1 facing east. Each column skips rows z =
            // 2 and z = -2, where the lamps and shelves stand.
            var descriptors = new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor[]
            {
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    // Both doors share x = -5, so with the center at (50,0,50) they land on
                    // (45,0,55) and (45,0,45).
                    offset = new IntVec3(-5, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
                    rot = Rot4.East
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(-5, 0, -5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"), ThingDef.Named("WoodLog")),
                    rot = Rot4.East
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                    rot = Rot4.North
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                    rot = Rot4.North
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("VitalsMonitor")),
                    rot = Rot4.South
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("VitalsMonitor")),
                    rot = Rot4.South
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("VitalsMonitor")),
                    rot = Rot4.South
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(-1, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(2, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(-1, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(2, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(-1, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(-1, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(-1, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(-1, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(-1, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(-1, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(-1, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(-1, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(-1, 0, -5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(1, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(1, 0, 4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(1, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(1, 0, 1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(1, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(1, 0, -1),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(1, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(1, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                },
                new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                {
                    offset = new IntVec3(1, 0, -5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("HospitalBed"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                }
            };
            // ResolveParams is a struct, so rp2 is a copy and each Push stores the field values as
            // they are at that moment. The roof push gets no floor change, edgeFloor gets Concrete
            // and floor gets SterileTile, even though one variable is reused. rp itself is left
            // unchanged for the rect and faction reads below.
            ResolveParams rp2 = rp;
            // The BaseGen symbol stack is last in, first out and is worked through after Resolve
            // returns. The wall symbol pushed last therefore resolves first and the roof last,
            // both after the furniture below has already been spawned.
            BaseGen.symbolStack.Push("roof", rp2, null);
            rp2.floorDef = TerrainDef.Named("Concrete");
            BaseGen.symbolStack.Push("edgeFloor", rp2, null);
            rp2.floorDef = TerrainDef.Named("SterileTile");
            BaseGen.symbolStack.Push("floor", rp2, null);
            // The module counts as present if its package id is active or if a mod with that
            // display name is loaded. The same test is repeated for the extra facilities below, so
            // the two checks must be changed together.
            if (ModsConfig.IsActive("VanillaExpanded.VFEMedical") || ModLister.HasActiveModWithName("Vanilla Furniture Expanded - Medical Module"))
            {
                // Only the wall def is replaced here. wallStuff keeps whatever rp carried in.
                rp2.wallThingDef = ThingDef.Named("VFEM_Wall_Sterile");
            }
            else
            {
                // Without the module, the wall def stays as it came in rp and only the material
                // becomes marble blocks.
                rp2.wallStuff = ThingDef.Named("BlocksMarble");
            }
            // This copy still carries floorDef SterileTile from the floor push, alongside
            // whichever wall field was set. The named resolver decides how it uses them.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", rp2, null);
            Map map = BaseGen.globalSettings.map;
            IntVec3 centerCell = rp.rect.CenterCell;
            // The climate devices sit on the east side at x = 4, on rows z = 5 and z = -5, which
            // mirror the door rows on the west.
            IntVec3 intVec = new IntVec3(4, 0, 5);
            IntVec3 intVec2 = new IntVec3(4, 0, -5);
            // Outdoor temperature selects one of three cases. Above 22 spawns two passive coolers
            // and below 3 spawns heat sources. From 3 to 22 inclusive nothing is spawned, so at 10
            // degrees both cells stay empty. These spawns use the overload without a rotation and
            // set no faction.
            if (map.mapTemperature.OutdoorTemp > 22f)
            {
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler"), null), centerCell + intVec, map, WipeMode.Vanish);
                GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("PassiveCooler"), null), centerCell + intVec2, map, WipeMode.Vanish);
            }
            else
            {
                if (map.mapTemperature.OutdoorTemp < 3f)
                {
                    // A null faction is handled like an industrial one and gets heaters. Only a
                    // faction whose def tech level is below Industrial falls through to the fire
                    // branch.
                    if (rp.faction == null || rp.faction.def.techLevel >= TechLevel.Industrial)
                    {
                        GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater"), null), centerCell + intVec, map, WipeMode.Vanish);
                        GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Heater"), null), centerCell + intVec2, map, WipeMode.Vanish);
                    }
                    else
                    {
                        // Both cells get the same def: a campfire below -20, otherwise a torch
                        // lamp. For a neolithic faction, -25 gives two campfires and -5 gives two
                        // torch lamps.
                        ThingDef def = (map.mapTemperature.OutdoorTemp < -20f) ? ThingDef.Named("Campfire") : ThingDef.Named("TorchLamp");
                        ThingDef def2 = (map.mapTemperature.OutdoorTemp < -20f) ? ThingDef.Named("Campfire") : ThingDef.Named("TorchLamp");
                        GenSpawn.Spawn(ThingMaker.MakeThing(def, null), centerCell + intVec, map, WipeMode.Vanish);
                        GenSpawn.Spawn(ThingMaker.MakeThing(def2, null), centerCell + intVec2, map, WipeMode.Vanish);
                    }
                }
            }
            // Each item lands on centerCell plus its offset. With the center at (50,0,50), the bed
            // at (-1,0,5) lands on (49,0,55). WipeMode.Vanish removes whatever already occupies
            // the cells instead of failing the spawn.
            foreach (SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor spawnDescriptor in descriptors)
            {
                Thing thing = spawnDescriptor.thing;
                // Only Building_Bed things are flagged for prisoners, which makes all eighteen
                // hospital beds prison beds. Shelves, lamps, monitors and doors keep their
                // defaults.
                if (thing is Building_Bed)
                {
                    ((Building_Bed)thing).ForPrisoners = true;
                }
                // The faction is set before spawning, so the item is already owned by rp.faction
                // when it appears. A null rp.faction is passed along unchanged.
                thing.SetFaction(rp.faction, null);
                GenSpawn.Spawn(thing, centerCell + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot, WipeMode.Vanish, false, false);
            }
            // These facilities spawn after the base furniture, so if an offset ever overlapped an
            // earlier item, Vanish would remove that earlier item.
            if (ModsConfig.IsActive("VanillaExpanded.VFEMedical") || ModLister.HasActiveModWithName("Vanilla Furniture Expanded - Medical Module"))
            {
                var array2 = new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor[]
                {
                    new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                    {
                        // Five IV drips face north: one at (3,0,0) and four at x = ±3, z = ±4, set
                        // beside the bed columns.
                        offset = new IntVec3(3, 0, 0),
                        thing = ThingMaker.MakeThing(ThingDef.Named("Facility_IVDrip"), null),
                        rot = Rot4.North
                    },
                    new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                    {
                        offset = new IntVec3(-3, 0, 4),
                        thing = ThingMaker.MakeThing(ThingDef.Named("Facility_IVDrip"), null),
                        rot = Rot4.North
                    },
                    new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                    {
                        offset = new IntVec3(3, 0, 4),
                        thing = ThingMaker.MakeThing(ThingDef.Named("Facility_IVDrip"), null),
                        rot = Rot4.North
                    },
                    new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                    {
                        offset = new IntVec3(-3, 0, -4),
                        thing = ThingMaker.MakeThing(ThingDef.Named("Facility_IVDrip"), null),
                        rot = Rot4.North
                    },
                    new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                    {
                        offset = new IntVec3(3, 0, -4),
                        thing = ThingMaker.MakeThing(ThingDef.Named("Facility_IVDrip"), null),
                        rot = Rot4.North
                    },
                    new SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor
                    {
                        offset = new IntVec3(-4, 0, 0),
                        thing = ThingMaker.MakeThing(ThingDef.Named("Facility_VitalsCentre"), null),
                        rot = Rot4.East
                    }
                };
                // Same placement as the main loop, but with no bed check because this list holds
                // no beds.
                foreach (SymbolResolver_KurinSettlementHospitalJail.SpawnDescriptor spawnDescriptor2 in array2)
                {
                    Thing thing2 = spawnDescriptor2.thing;
                    thing2.SetFaction(rp.faction, null);
                    GenSpawn.Spawn(thing2, centerCell + spawnDescriptor2.offset, BaseGen.globalSettings.map, spawnDescriptor2.rot, WipeMode.Vanish, false, false);
                }
            }
        }

        /// <summary>
        /// One placement entry: a thing already built by ThingMaker, the rotation to spawn it with,
        /// and its offset from rp.rect's center cell, with y always 0 in this file.
        /// </summary>
        private struct SpawnDescriptor
        {
            public Thing thing;

            public Rot4 rot;

            public IntVec3 offset;
        }
    }
}
