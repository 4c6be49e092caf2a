/*
 * Builds a marble-walled room of steel shelves, coolers and fabricator machines around the center
 * of the resolve rectangle, as one step of RimWorld's BaseGen settlement generation. Resolve first
 * lists every piece as a SpawnDescriptor, which pairs an offset from the center with a newly made
 * Thing and a rotation. It then pushes roof, floor, edge floor, refuel and two further named
 * symbols onto BaseGen's symbol stack, which resolves them only after this method returns. Last,
 * it spawns each descriptor's Thing straight onto the map for rp.faction. Because those spawns
 * happen inside Resolve, the pushed steps run later on a map that already holds the room's walls
 * and machines.
 */
using System.Linq;
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement
{
    /// <summary>
    /// A BaseGen resolver with no fields, so each Resolve call depends only on the ResolveParams
    /// passed in, reading its rect and faction.
    /// </summary>
    public class SymbolResolver_KurinSettlementKitchenStorage : SymbolResolver
    {
        /// <summary>
        /// The Things in the array are created when the array literal is evaluated, so every call
        /// makes and spawns a fresh set of objects and never reuses instances from an earlier room.
        /// </summary>
        public override void Resolve(ResolveParams rp)
        {
            // Define the information grid for the resolver.
            // It is essentially an array of items with special information to manage its construction within the base

            SpawnDescriptor[] spawnDescriptors = new SpawnDescriptor[]
            {
                // Door

                new SpawnDescriptor { offset = new IntVec3(5,0,0), thing = ThingMaker.MakeThing(ThingDef.Named("Autodoor"),ThingDef.Named("WoodLog")), rot = Rot4.East },

                // East wall

                new SpawnDescriptor { offset = new IntVec3(5,0,1),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(5,0,-1),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },

                // North wall

                new SpawnDescriptor { offset = new IntVec3(-6,0,5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-5,0,5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-4,0,5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-3,0,5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-2,0,5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-1,0,5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(0,0,5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(1,0,5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(2,0,5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(3,0,5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(4,0,5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(5,0,5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },

                // South and west walls

                new SpawnDescriptor { offset = new IntVec3(-6,0,-5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-5,0,-5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-4,0,-5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-3,0,-5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-2,0,-5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-1,0,-5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(0,0,-5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(1,0,-5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(2,0,-5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(3,0,-5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(4,0,-5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(5,0,-5),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-6,0,-2),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-6,0,-1),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-6,0,0),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-6,0,1),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-6,0,2),  thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")), rot = Rot4.North },

                // Something to set the mood

                new SpawnDescriptor { offset = new IntVec3(0,0,0),  thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")), rot = Rot4.North },

                // Coolers
                new SpawnDescriptor { offset = new IntVec3(6,0,0),  thing = ThingMaker.MakeThing(ThingDef.Named("PassiveCooler")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(-7,0,4),  thing = ThingMaker.MakeThing(ThingDef.Named("Cooler")), rot = Rot4.West },
                new SpawnDescriptor { offset = new IntVec3(-7,0,3),  thing = ThingMaker.MakeThing(ThingDef.Named("Cooler")), rot = Rot4.West },
                new SpawnDescriptor { offset = new IntVec3(-7,0,-4),  thing = ThingMaker.MakeThing(ThingDef.Named("Cooler")), rot = Rot4.West },
                new SpawnDescriptor { offset = new IntVec3(-7,0,-3),  thing = ThingMaker.MakeThing(ThingDef.Named("Cooler")), rot = Rot4.West },

                // Machines
                new SpawnDescriptor { offset = new IntVec3(0,0,-3),  thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Hopper")), rot = Rot4.East },
                new SpawnDescriptor { offset = new IntVec3(0,0,-4),  thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Hopper")), rot = Rot4.East },
                new SpawnDescriptor { offset = new IntVec3(1,0,-2),  thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Hopper")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(2,0,-2),  thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Hopper")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(3,0,-3),  thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Hopper")), rot = Rot4.East },
                new SpawnDescriptor { offset = new IntVec3(3,0,-4),  thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Hopper")), rot = Rot4.West },
                new SpawnDescriptor { offset = new IntVec3(4,0,-2),  thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Hopper")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(5,0,-2),  thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Hopper")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(3,0,4),  thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Hopper")), rot = Rot4.East },
                new SpawnDescriptor { offset = new IntVec3(3,0,3),  thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Hopper")), rot = Rot4.East },
                new SpawnDescriptor { offset = new IntVec3(4,0,3),  thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_Hopper")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(1,0,-4),  thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_BodyDevourer")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(4,0,-4),  thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_BodyDevourer")), rot = Rot4.North },
                new SpawnDescriptor { offset = new IntVec3(4,0,3),  thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Fabricator_MeatConverter")), rot = Rot4.North },
                // Shelves
                new SpawnDescriptor { offset = new IntVec3(-4,0,4),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(-2,0,4),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(0,0,4),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(2,0,4),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(-4,0,3),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(-2,0,3),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(0,0,3),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(2,0,3),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(-4,0,1),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(-1,0,1),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(-4,0,-1),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(-1,0,-1),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(-4,0,-3),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(-2,0,-3),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(-4,0,-4),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
                new SpawnDescriptor { offset = new IntVec3(-2,0,-4),  thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"),ThingDef.Named("Steel")), rot = Rot4.South },
            };

            // Copying rp into resolveParams lets floorDef and wallStuff be set for the pushed
            // symbols while rp keeps the caller's values, which the spawn loop below still reads
            // through rp.rect and rp.faction.
            ResolveParams resolveParams = rp;
            
            // Push in all roofs
            BaseGen.symbolStack.Push("roof", resolveParams, null);

            // Set the floor definition used by the base generation, and push the edge floor, then the main floor
            resolveParams.floorDef = TerrainDef.Named("Concrete");
            // edgeFloor is pushed before floor, so with the stack's last-in-first-out order the
            // main floor step is resolved before the edge floor step.
            BaseGen.symbolStack.Push("edgeFloor", resolveParams, null);
            // Each push captures floorDef as it is at that moment, so the edgeFloor push above
            // already holds its own Concrete setting and changing this value alone would change
            // only the main floor.
            resolveParams.floorDef = TerrainDef.Named("Concrete");
            BaseGen.symbolStack.Push("floor", resolveParams, null);

            // Push in refuelable objects
            resolveParams.wallStuff = ThingDef.Named("BlocksMarble");
            // The marble wallStuff reaches refuel and the two named pushes after it, but not the
            // roof and floor pushes made earlier, since each of those captured its parameters when
            // it was pushed.
            BaseGen.symbolStack.Push("refuel", resolveParams, null);

            // Push in our plugs
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementCoolerTemp", resolveParams, null);
            // Pushed last, this symbol is popped first, so the full resolution order after Resolve
            // returns is EdgeWalls, CoolerTemp, refuel, floor, edgeFloor, then roof.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", resolveParams, null);

            // Every offset is added to this cell, so the layout is centered here and not anchored
            // to a corner of the rectangle. With a center of (50,0,50), the door lands at
            // (55,0,50), the passive cooler at (56,0,50) and the west coolers at (43,0,54),
            // (43,0,53), (43,0,46) and (43,0,47). The listed offsets span x from -7 to 6 and z
            // from -5 to 5, a 14 by 11 cell area. Nothing checks them against rp.rect, so a
            // smaller rectangle still receives the whole layout around its center.
            IntVec3 center = rp.rect.CenterCell;
            // Descriptors are spawned in array order: door and walls first, then the lamp,
            // coolers, machines and shelves. A later entry can affect an earlier one at the same
            // cell. For example, (4,0,3) has a hopper entry followed by a MeatConverter entry, so
            // the converter spawns after the hopper there, and under the wipe mode used below it
            // can remove it.
            foreach (var desc in spawnDescriptors)
            {
                // This is the single instance made when the array was built; each descriptor is
                // spawned once and only here.
                Thing t = desc.thing;
                // The faction is set before spawning, so the thing already belongs to rp.faction
                // when it enters the map.
                t.SetFaction(rp.faction); // Assign the item to the faction
                // WipeMode.Vanish removes whatever already occupies the target cells instead of
                // displacing it. With forbidLeavings false, leavings are not forbidden. The cell
                // given is the intended position. The rotation decides multi-cell footprints and the facing of
                // the coolers and hoppers.
                GenSpawn.Spawn(t, center + desc.offset, BaseGen.globalSettings.map, desc.rot, WipeMode.Vanish, respawningAfterLoad: false, forbidLeavings: false); // Spawn descriptors at actual locations (offset from center, item, item rot, false by default)
            }
        }
        /// <summary>
        /// A plain holder used only to build the layout array inside Resolve; it carries no
        /// behavior and is never stored past the call.
        /// </summary>
        private struct SpawnDescriptor
        {
            /// <summary>
            /// Relative to rp.rect.CenterCell, with x running east to west and z north to south.
            /// Every entry in the array uses y 0, and the north wall sits at z 5 and the south wall
            /// at z -5.
            /// </summary>
            public IntVec3 offset; // A coordinate
            /// <summary>
            /// Made by ThingMaker but not yet spawned. The door, walls and shelves are given a
            /// stuff def, and the other pieces are made without one. The spawn loop assigns the
            /// faction and places it.
            /// </summary>
            public Thing thing;    // An item
            /// <summary>
            /// Passed as the spawn rotation, which sets the facing of doors, coolers and hoppers
            /// and the orientation of multi-cell footprints.
            /// </summary>
            public Rot4 rot;       // A direction
        }
    }
}
