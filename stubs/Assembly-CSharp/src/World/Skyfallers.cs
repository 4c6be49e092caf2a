// Stand-in for the host game (RimWorld), not the real thing: a skyfaller falls for a while, then its contents land on its cell.
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace RimWorld
{
    public partial class Skyfaller : Thing, IThingHolder
    {
        public ThingOwner innerContainer;
        public int ticksToImpact = 120;
        public Skyfaller() { innerContainer = new ThingOwner<Thing>(this); }
        public ThingOwner GetDirectlyHeldThings() => innerContainer;
        public void GetChildHolders(List<IThingHolder> outChildren) { }

        public override void Tick()
        {
            if (--ticksToImpact > 0) return;
            var map = Map; var cell = Position;
            Destroy();
            foreach (var t in innerContainer.ToList()) GenSpawn.Spawn(t, cell, map);
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Deep.Look(ref innerContainer, "innerContainer", this);
            Scribe_Values.Look(ref ticksToImpact, "ticksToImpact");
        }
    }

    public static class SkyfallerMaker
    {
        public static Skyfaller SpawnSkyfaller(ThingDef skyfaller, Thing innerThing, IntVec3 pos, Map map)
        {
            var s = (Skyfaller)ThingMaker.MakeThing(skyfaller);
            s.innerContainer.TryAdd(innerThing);
            return (Skyfaller)GenSpawn.Spawn(s, pos, map);
        }
    }
}

namespace Verse
{
    public static class CellFinderLoose
    {
        /// <summary>The standable cell nearest the map's centre.</summary>
        public static IntVec3 TryFindCentralCell(Map map, int tries, int minUnroofedCellsInRadius, System.Func<IntVec3, bool> extraValidator = null)
        {
            // This stub ignores tries and minUnroofedCellsInRadius and always gives the first
            // standable cell outward from the centre; RimWorld's picks random cells near the
            // centre.
            foreach (var c in GenRadial.RadialCellsAround(map.Center, map.Size.x, true))
                if (c.Standable(map) && (extraValidator == null || extraValidator(c))) return c;
            return map.Center;
        }
    }
}
