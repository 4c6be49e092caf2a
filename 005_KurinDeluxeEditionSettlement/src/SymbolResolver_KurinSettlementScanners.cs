/*
 * Lays out a line of seven scanners, with a row of wooden dining chairs facing them, around the
 * centre of rp.rect, all owned by rp.faction. It also queues a paved-tile floor over the same
 * rect. Every thing is created first in a descriptor table. Each one is then optionally flicked,
 * given the faction and spawned at the centre plus its offset.
 */
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement
{
    public class SymbolResolver_KurinSettlementScanners : SymbolResolver
    {
        /// <summary>
        /// Pairs an already created thing with its cell offset from the rect centre and the
        /// rotation it is spawned with.
        /// </summary>
        private struct SpawnDescriptor
        {
            public IntVec3 offset;
            public Thing thing;
            public Rot4 rot;
        }

        public override void Resolve(ResolveParams rp)
        {
            // Offsets step by 3 along x from -9 to 9. Scanners sit on z = -1 facing north and
            // chairs on z = 1 facing south, so each chair faces its scanner across one cell. With
            // a centre of (50,0,50), the first scanner lands at (41,0,49) and its chair at
            // (41,0,51).
            var descriptors = new SpawnDescriptor[]
            {
                new SpawnDescriptor{offset=new IntVec3(-9, 0, -1), thing=ThingMaker.MakeThing(ThingDef.Named("GroundPenetratingScanner")), rot=Rot4.North},
                new SpawnDescriptor{offset=new IntVec3(-6, 0, -1), thing=ThingMaker.MakeThing(ThingDef.Named("LongRangeMineralScanner")), rot=Rot4.North},
                new SpawnDescriptor{offset=new IntVec3(-3, 0, -1), thing=ThingMaker.MakeThing(ThingDef.Named("GroundPenetratingScanner")), rot=Rot4.North},
                new SpawnDescriptor{offset=new IntVec3(0, 0, -1), thing=ThingMaker.MakeThing(ThingDef.Named("LongRangeMineralScanner")), rot=Rot4.North},
                new SpawnDescriptor{offset=new IntVec3(9, 0, -1), thing=ThingMaker.MakeThing(ThingDef.Named("GroundPenetratingScanner")), rot=Rot4.North},
                new SpawnDescriptor{offset=new IntVec3(6, 0, -1), thing=ThingMaker.MakeThing(ThingDef.Named("LongRangeMineralScanner")), rot=Rot4.North},
                new SpawnDescriptor{offset=new IntVec3(3, 0, -1), thing=ThingMaker.MakeThing(ThingDef.Named("GroundPenetratingScanner")), rot=Rot4.North},
                new SpawnDescriptor{offset=new IntVec3(-9, 0, 1), thing=ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")), rot=Rot4.South},
                new SpawnDescriptor{offset=new IntVec3(-6, 0, 1), thing=ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")), rot=Rot4.South},
                new SpawnDescriptor{offset=new IntVec3(-3, 0, 1), thing=ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")), rot=Rot4.South},
                new SpawnDescriptor{offset=new IntVec3(0, 0, 1), thing=ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")), rot=Rot4.South},
                new SpawnDescriptor{offset=new IntVec3(9, 0, 1), thing=ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")), rot=Rot4.South},
                new SpawnDescriptor{offset=new IntVec3(6, 0, 1), thing=ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")), rot=Rot4.South},
                new SpawnDescriptor{offset=new IntVec3(3, 0, 1), thing=ThingMaker.MakeThing(ThingDef.Named("DiningChair"), ThingDef.Named("WoodLog")), rot=Rot4.South},
            };
            // ResolveParams is a struct, so setting floorDef on this copy leaves rp and the values
            // used below untouched.
            ResolveParams resolveParams = rp;
            resolveParams.floorDef = TerrainDef.Named("PavedTile");
            // Pushing onto the symbol stack only queues the floor symbol; it is resolved after
            // this method returns, not before the things below are spawned.
            BaseGen.symbolStack.Push("floor", resolveParams, null);
            IntVec3 centerCell = rp.rect.CenterCell;
            foreach (var descriptor in descriptors)
            {
                var thing = descriptor.thing;
                // Any thing with a flick switch, other than the two named defs, is toggled once
                // before it spawns.
                if (thing.HasComp<CompFlickable>() && thing.def.defName != "Heater" && thing.def.defName != "StandingLamp")
                {
                    thing.TryGetComp<CompFlickable>().DoFlick();
                }
                thing.SetFaction(rp.faction);
                GenSpawn.Spawn(thing, centerCell + descriptor.offset, BaseGen.globalSettings.map, descriptor.rot);
            }
        }
    }
}
