/*
 * Places the same three-shuttle layout as SymbolResolver_KurinSettlementShuttles, but with the
 * Dummy shuttle defs. Two go at offsets (-6,0,-6) and (6,0,-6) from the centre of rp.rect and one
 * on the centre cell, all facing north and owned by rp.faction.
 */
using Verse;
using RimWorld;
using RimWorld.BaseGen;

namespace KurinDeluxeEditionSettlement
{
    public class SymbolResolver_KurinSettlementShuttlesPeaceful : SymbolResolver
    {
        private struct SpawnDescriptor
        {
            public IntVec3 offset;
            public Thing thing;
            public Rot4 rot;
        }
        public override void Resolve(ResolveParams rp)
        {
            // Every thing is created up front; none is spawned until the loop below, which walks
            // the array in order.
            var descriptors = new SpawnDescriptor[]
                       {
                new SpawnDescriptor{ offset = new IntVec3(-6, 0, -6), thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Shuttle_HarbingerDummy")), rot = Rot4.North },
                new SpawnDescriptor{ offset = new IntVec3(6, 0, -6), thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Shuttle_HarbingerDummy")), rot = Rot4.North },
                new SpawnDescriptor{ offset = new IntVec3(0, 0, 0), thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Shuttle_MotherlandDummy")), rot = Rot4.North },
                       };
            IntVec3 centerCell = rp.rect.CenterCell;
            foreach (var item in descriptors)
            {
                Thing thing = item.thing;
                thing.SetFaction(rp.faction);
                GenSpawn.Spawn(thing, centerCell + item.offset, BaseGen.globalSettings.map, item.rot);

            }
        }
    }
}
