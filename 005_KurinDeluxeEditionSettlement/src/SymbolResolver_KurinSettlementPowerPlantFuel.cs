/*
 * Lays a paved floor and a block of twenty wood-fired generators at the centre of a
 * base-generation rect, then queues a refuel pass. Resolve spawns the generators itself and pushes
 * "floor" and then "refuel" onto BaseGen.symbolStack. The stack resolves after Resolve returns and
 * is last-in first-out, so refuel runs first, on generators already in place, and the floor comes
 * after it.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement
{
    /// <summary>
    /// Has no fields; each Resolve call builds its own table of new Thing instances.
    /// </summary>
    public class SymbolResolver_KurinSettlementPowerPlantFuel : SymbolResolver
    {
        /// <summary>
        /// The same shape as the lab resolver's private struct: an unspawned thing, its offset from
        /// the centre cell and its rotation.
        /// </summary>
        private struct SpawnDescriptor
        {
            public IntVec3 offset;

            public Thing thing;

            public Rot4 rot;
        }

        /// <summary>
        /// Must run inside BaseGen generation, since it uses BaseGen.globalSettings.map and
        /// BaseGen.symbolStack.
        /// </summary>
        public override void Resolve(ResolveParams rp)
        {
            // Ten columns by two rows: x runs from -9 to 9 in steps of 2, z is 0 or -2, and every
            // generator faces North. With a centre of (50,0,30), the corner generators sit at
            // (41,0,30), (59,0,30), (41,0,28) and (59,0,28).
            SpawnDescriptor[] array = new SpawnDescriptor[20]
            {
                new SpawnDescriptor
                {
                    offset = new IntVec3(-9, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-9, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-7, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-7, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-5, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-5, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-3, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-3, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-1, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-1, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(1, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(1, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(3, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(3, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(5, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(5, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(7, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(7, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(9, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(9, 0, -2),
                    thing = ThingMaker.MakeThing(ThingDef.Named("WoodFiredGenerator")),
                    rot = Rot4.North
                }
            };
            // This is a struct copy of rp, so setting floorDef here leaves rp untouched; both
            // pushes below carry PavedTile.
            ResolveParams resolveParams = rp;
            resolveParams.floorDef = TerrainDef.Named("PavedTile");
            BaseGen.symbolStack.Push("floor", resolveParams);
            // Pushed after "floor", so it resolves before the floor does.
            BaseGen.symbolStack.Push("refuel", resolveParams);
            // The offsets assume rp.rect reaches at least 9 cells either side of this centre in x
            // and 2 cells below it in z.
            IntVec3 centerCell = rp.rect.CenterCell;
            // Unlike in the lab, nothing is flicked here, so the generators keep the switch state
            // they were made with.
            for (int i = 0; i < array.Length; i++)
            {
                SpawnDescriptor spawnDescriptor = array[i];
                Thing thing = spawnDescriptor.thing;
                // The faction is set before spawning, so each generator enters the map owned by
                // rp.faction.
                thing.SetFaction(rp.faction);
                // Each generator is spawned on BaseGen's global map with WipeMode.Vanish, which
                // clears anything already in the footprint; later entries in the array spawn after
                // earlier ones.
                GenSpawn.Spawn(thing, centerCell + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot, WipeMode.Vanish, respawningAfterLoad: false, forbidLeavings: false);
            }
        }
    }
}
