/*
 * Lays out a fixed storage compound around the center of the rectangle it is given, using
 * RimWorld's BaseGen symbol-resolver system. Resolve first builds a table of 77 entries. Each
 * entry pairs a cell offset from rp.rect.CenterCell with an already-made Thing and a rotation. It
 * then queues a concrete edge floor and marble edge walls on BaseGen's symbol stack, spawns two
 * extra power conduits, and finally spawns every table entry for rp.faction. The queued symbols
 * resolve only after Resolve returns, so the spawned buildings are already on the map before the
 * floor and walls are generated.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;
using UnityEngine;
using KurinDeluxeEdition;

namespace KurinDeluxeEditionSettlement
{
    /// <summary>
    /// Keeps no state between calls. Each call to Resolve makes new Thing instances, so nothing is
    /// shared across settlements or across repeated resolves of this symbol.
    /// </summary>
    public class SymbolResolver_KurinSettlementStorage : SymbolResolver
    {
        /// <summary>
        /// One placement: a position relative to the rect's center, what to spawn there, and which
        /// way it faces. It is used only inside Resolve, which keeps the layout as data apart from
        /// the spawn loop.
        /// </summary>
        private struct SpawnDescriptor
        {
            /// <summary>
            /// Added to rp.rect.CenterCell to get the target cell. Its y is 0 in every entry, since
            /// RimWorld places things by x and z only.
            /// </summary>
            public IntVec3 offset;

            /// <summary>
            /// Made when the array is built, with one instance per entry. The loop in Resolve
            /// spawns each instance exactly once.
            /// </summary>
            public Thing thing;

            /// <summary>
            /// Passed straight to GenSpawn.Spawn. For the shelves it matches the side of the center
            /// they stand on: East at x=+6, West at x=-6, North at z=+5 and South at z=-5.
            /// </summary>
            public Rot4 rot;
        }

        /// <summary>
        /// Places the whole layout relative to rp.rect.CenterCell; from rp it reads the rect and
        /// the faction directly and hands the rest on through the queued symbols. Nothing is
        /// checked against rp.rect. The offsets reach from x-36 to x+36 and from z-39 to z+43
        /// around the center, so a smaller rect gets buildings outside its bounds. The layout never
        /// scales or turns with the rect.
        /// </summary>
        public override void Resolve(ResolveParams rp)
        {
            // Every Thing is created here, before any symbol is pushed or anything is spawned. The
            // declared length 77 must equal the number of initializers or the code will not
            // compile, so adding or removing an entry means changing it too. In order the groups
            // are: 12 doors, 2 telescopes, 2 steel columns, 2 trade beacons, 4 lamps, 8 conduits
            // on the z=0 row, 8 conduits in pairs at the far corners, 2 Table2x2c with 16 stools,
            // 2 Table1x2c with 4 stools, 1 Table1x2c with 2 stools, and 12 shelves.
            SpawnDescriptor[] array = new SpawnDescriptor[77]
            {
                new SpawnDescriptor
                {
                    // The 12 marble doors ring the center, all turned East. They sit at (0,±9) and
                    // (±9,±9) on the north and south sides, and at (±10,0) and (±10,±8) on the
                    // east and west sides. With the center at (50,0,50), this first door lands at
                    // (41,0,59).
                    offset = new IntVec3(-9, 0, 9),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, 9),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(9, 0, 9),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(10, 0, 8),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(10, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(10, 0, -8),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(9, 0, -9),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, -9),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-9, 0, -9),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-10, 0, -8),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-10, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-10, 0, 8),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-2, 0, 27),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Telescope")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(2, 0, 27),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Telescope")),
                    rot = Rot4.West
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-5, 0, -30),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Column"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(5, 0, -30),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Column"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(4, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("OrbitalTradeBeacon")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(3, 0, -4),
                    thing = ThingMaker.MakeThing(ThingDef.Named("OrbitalTradeBeacon")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-6, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(6, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(6, 0, -5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-6, 0, -5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("StandingLamp")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-9, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-8, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-7, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-6, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(9, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(8, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(7, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(6, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-36, 0, 39),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-35, 0, 39),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(36, 0, 39),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(35, 0, 39),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-36, 0, -39),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-35, 0, -39),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(36, 0, -39),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(35, 0, -39),
                    thing = ThingMaker.MakeThing(ThingDefOf.PowerConduit),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-9, 0, 41),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Table2x2c"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(8, 0, 41),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Table2x2c"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-9, 0, 43),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-8, 0, 43),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(9, 0, 43),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(8, 0, 43),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-10, 0, 42),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-10, 0, 41),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(10, 0, 42),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(10, 0, 41),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-7, 0, 42),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-7, 0, 41),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(7, 0, 42),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(7, 0, 41),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-9, 0, 40),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-8, 0, 40),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(9, 0, 40),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(8, 0, 40),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-8, 0, -27),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Table1x2c"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(9, 0, -27),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Table1x2c"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-9, 0, -28),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-8, 0, -28),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(9, 0, -28),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(8, 0, -28),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(19, 0, 11),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Table1x2c"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(20, 0, 11),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(17, 0, 11),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Stool"), ThingDef.Named("WoodLog")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(6, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(6, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-6, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-6, 0, 2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.West
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-5, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-3, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(2, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(4, 0, 5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-4, 0, -5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-2, 0, -5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(3, 0, -5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(5, 0, -5),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Shelf"), ThingDef.Named("Steel")),
                    rot = Rot4.South
                }
            };
            // ResolveParams is a struct, so this is a copy. The floor and wall settings below are
            // added to the copy without touching rp, which the spawn loop still reads for its rect
            // and faction.
            ResolveParams resolveParams = rp;
            // Set before the first push so that edgeFloor receives it. The walls entry pushed next
            // also still carries this floorDef.
            resolveParams.floorDef = TerrainDef.Named("Concrete");
            // This only queues the symbol. BaseGen resolves it after this method returns, and
            // after the walls pushed just below, because the stack is last in, first out.
            BaseGen.symbolStack.Push("edgeFloor", resolveParams);
            // Set after the floor push, so only the walls entry gets marble as wallStuff; the
            // edgeFloor entry was queued without it.
            resolveParams.wallStuff = ThingDef.Named("BlocksMarble");
            // Pushed last, so it is the first of the two queued symbols to resolve. The string
            // must match a symbol name BaseGen can find a resolver for.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", resolveParams);
            // This is the same map the spawn loop later reads again from
            // BaseGen.globalSettings.map. It is held in a local only for the two conduit spawns.
            Map map = BaseGen.globalSettings.map;
            // Origin for every offset in the layout. Each position is this cell plus a fixed
            // offset, so the whole compound moves with the rect's center.
            IntVec3 centerCell = rp.rect.CenterCell;
            // The two conduits at x±14 lie on the z=0 row, whose array entries cover x±6 to ±9,
            // with the doors at x±10 between them. With the center at (50,0,50) they land at
            // (64,0,50) and (36,0,50).
            IntVec3 eastConduitOffset = new IntVec3(14, 0, 0);
            IntVec3 westConduitOffset = new IntVec3(-14, 0, 0);
            // Spawned before the array loop and with WipeMode.Vanish, which clears whatever
            // already stands in that cell. This call passes no rotation.
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDefOf.PowerConduit), centerCell + eastConduitOffset, map, WipeMode.Vanish);
            GenSpawn.Spawn(ThingMaker.MakeThing(ThingDefOf.PowerConduit), centerCell + westConduitOffset, map, WipeMode.Vanish);
            // Walks the entries in array order. No two entries share an offset cell, so each
            // target cell is given exactly one thing by this loop.
            for (int i = 0; i < array.Length; i++)
            {
                // The struct is read out of the array. Thing is a reference type, so the faction
                // change below acts on the very instance that gets spawned.
                SpawnDescriptor spawnDescriptor = array[i];
                Thing thing = spawnDescriptor.thing;
                // The faction is set before the spawn call, so the thing enters the map already
                // owned by rp.faction.
                thing.SetFaction(rp.faction);
                // With the center at (50,0,50), the entry at offset (19,0,11) spawns at (69,0,61),
                // facing by its rot. Here the map is read from global settings rather than from
                // the local map.
                GenSpawn.Spawn(thing, centerCell + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot);
            }
        }
    }
}
