/*
 * Spawns three shuttles owned by rp.faction around the centre of rp.rect, all facing north. Two of
 * one def go to the south-west and south-east, and one of another def goes on the centre cell.
 */
using Verse;
using RimWorld;
using RimWorld.BaseGen;

namespace KurinDeluxeEditionSettlement
{
    public class SymbolResolver_KurinSettlementShuttles : SymbolResolver
    {
        private struct SpawnDescriptor
        {
            public IntVec3 offset;
            public Thing thing;
            public Rot4 rot;
        }
        public override void Resolve(ResolveParams rp)
        {
            var descriptors = new SpawnDescriptor[]
                       {
                new SpawnDescriptor{ offset = new IntVec3(-6, 0, -6), thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Shuttle_HarbingerEvac")), rot = Rot4.North },
                new SpawnDescriptor{ offset = new IntVec3(6, 0, -6), thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Shuttle_HarbingerEvac")), rot = Rot4.North },
                new SpawnDescriptor{ offset = new IntVec3(0, 0, 0), thing = ThingMaker.MakeThing(ThingDef.Named("Kurin_Shuttle_MotherlandEvac")), rot = Rot4.North },
                       };
            // With a centre of (50,0,50), the outer two land at (44,0,44) and (56,0,44) and the
            // last at (50,0,50).
            IntVec3 centerCell = rp.rect.CenterCell;
            foreach (var item in descriptors)
            {
                Thing thing = item.thing;
                // The faction is set before spawning, so each shuttle enters the map already
                // belonging to rp.faction.
                thing.SetFaction(rp.faction);
                GenSpawn.Spawn(thing, centerCell + item.offset, BaseGen.globalSettings.map, item.rot);

            }
        }
    }
}
