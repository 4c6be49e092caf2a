/*
 * Builds a small room: it queues a concrete floor and the marble edge-wall symbol on BaseGen's
 * stack, then spawns four marble doors around the rect's center for rp.faction. The queued symbols
 * resolve after Resolve returns, so the doors are placed first.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;
using UnityEngine;
using KurinDeluxeEdition;

namespace KurinDeluxeEditionSettlement
{
    public class SymbolResolver_KurinSettlementStorageInner : SymbolResolver
    {
        private struct SpawnDescriptor
        {
            public IntVec3 offset;

            public Thing thing;

            public Rot4 rot;
        }

        public override void Resolve(ResolveParams rp)
        {
            // The doors sit 3 cells north and south and 5 cells east and west of the center. With
            // the center at (20,0,20) they land at (20,0,17), (20,0,23), (15,0,20) and (25,0,20).
            SpawnDescriptor[] array = new SpawnDescriptor[4]
            {
                new SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, -3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(0, 0, 3),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.North
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(-5, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.East
                },
                new SpawnDescriptor
                {
                    offset = new IntVec3(5, 0, 0),
                    thing = ThingMaker.MakeThing(ThingDef.Named("Door"), ThingDef.Named("BlocksMarble")),
                    rot = Rot4.East
                }
            };
            ResolveParams resolveParams = rp;
            resolveParams.floorDef = TerrainDef.Named("Concrete");
            // This queues the plain floor symbol, where the outer storage resolver uses edgeFloor.
            BaseGen.symbolStack.Push("floor", resolveParams);
            resolveParams.wallStuff = ThingDef.Named("BlocksMarble");
            // Pushed last, so the walls resolve before the floor.
            BaseGen.symbolStack.Push("symbolResolverKurinSettlementEdgeWalls", resolveParams);
            IntVec3 centerCell = rp.rect.CenterCell;
            for (int i = 0; i < array.Length; i++)
            {
                SpawnDescriptor spawnDescriptor = array[i];
                Thing thing = spawnDescriptor.thing;
                // Set before spawning, so each door is owned by rp.faction when it appears.
                thing.SetFaction(rp.faction);
                GenSpawn.Spawn(thing, centerCell + spawnDescriptor.offset, BaseGen.globalSettings.map, spawnDescriptor.rot);
            }
        }
    }
}
