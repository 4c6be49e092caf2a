/*
 * Builds a fixed jail hallway layout around the centre of rp.rect: sixteen marble wall segments
 * and fifteen noose traps. All things are created up front in a descriptor table, then spawned
 * directly on the global map at centre plus offset. Floor and edge-wall work is not done here.
 * Instead it is queued on BaseGen.symbolStack as three symbols, each carrying its own copy of the
 * params. Those symbols run only after Resolve returns, so they act on a map where the walls and
 * traps already stand.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement;

public class SymbolResolver_KurinSettlementJailHallway : SymbolResolver
{
    /// <summary>
    /// Pairs a ready-made thing with its placement; the array built in Resolve is the entire
    /// layout, so changing the room means editing those entries.
    /// </summary>
    private struct SpawnDescriptor
    {
        /// <summary>
        /// Cell offset from rp.rect.CenterCell, with x running east-west and z north-south; every
        /// entry here uses y = 0.
        /// </summary>
        public IntVec3 offset;

        /// <summary>
        /// Built by ThingMaker while the array initializer runs, so each entry holds its own
        /// instance; spawning places that exact object, so one Thing must not be shared between
        /// entries.
        /// </summary>
        public Thing thing;

        /// <summary>
        /// Passed straight to GenSpawn.Spawn; every entry in this resolver uses North.
        /// </summary>
        public Rot4 rot;
    }

    public override void Resolve(ResolveParams rp)
    {
        // The first 16 entries are marble walls in four columns of four: x=-3 and x=1 cover z 2 to
        // -1, while x=-1 and x=3 cover z 1 to -2. The last 15 are wooden noose traps on a grid of
        // x in {-4,-2,0,2,4} and z in {2,0,-2}, so 5 × 3 = 15. No trap shares a cell with a wall
        // because trap columns use even x and wall columns use odd x.
        SpawnDescriptor[] array = new SpawnDescriptor[31]
        {
            new SpawnDescriptor
            {
                offset = new IntVec3(-3, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-3, 0, 1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-3, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-3, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(1, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(1, 0, 1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(1, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(1, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-1, 0, 1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-1, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-1, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-1, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(3, 0, 1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(3, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(3, 0, -1),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(3, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Wall"), ThingDef.Named("BlocksMarble")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-4, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-2, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-2, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(-2, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(0, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(0, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(0, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(2, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(2, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(2, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(4, 0, 2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(4, 0, 0),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            },
            new SpawnDescriptor
            {
                offset = new IntVec3(4, 0, -2),
                thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Noose_Trap"), ThingDef.Named("WoodLog")),
                rot = Rot4.North
            }
        };
        // ResolveParams is a struct, so rp2 is a copy and edits to it leave rp unchanged. Each
        // Push stores its own snapshot, so setting a field after a push does not reach the entry
        // already on the stack.
        ResolveParams rp2 = rp;
        rp2.floorDef = TerrainDef.Named("Concrete");
        // The symbol stack pops last-in first, and only after this method returns. The edge walls
        // therefore resolve first, then "floor", then "edgeFloor", and all of them after the
        // direct spawns below.
        BaseGen.symbolStack.Push("edgeFloor", rp2);
        rp2.floorDef = TerrainDef.Named("Concrete");
        BaseGen.symbolStack.Push("floor", rp2);
        // Only the edge-wall push carries this wallStuff; the two floor pushes keep whatever
        // wallStuff came in with rp.
        rp2.wallStuff = ThingDef.Named("BlocksMarble");
        BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", rp2);
        // CenterCell is minX + Width/2 and minZ + Height/2. For a rect starting at x=10 with width
        // 9, the centre x is 14, and offsets -4 to 4 land on x 10 to 18. The offsets are not
        // checked against the rect, so a smaller rect puts things outside it.
        IntVec3 centerCell = rp.rect.CenterCell;
        for (int i = 0; i < array.Length; i++)
        {
            SpawnDescriptor descriptor = array[i];
            Thing thing = descriptor.thing;
            // Every wall and trap takes rp.faction, whatever the caller passed in.
            thing.SetFaction(rp.faction);
            // Spawns on BaseGen.globalSettings.map rather than on a map taken from rp, using the
            // descriptor's rotation.
            GenSpawn.Spawn(thing, centerCell + descriptor.offset, BaseGen.globalSettings.map, descriptor.rot);
        }
    }
}
