// Stand-in for the DubsBadHygiene framework, not the real thing: a water tank comp.
using Verse;

namespace DubsBadHygiene
{
    public class CompProperties_WaterStorage : CompProperties
    {
        public float capacity = 1000f;
        public CompProperties_WaterStorage() { compClass = typeof(CompWaterStorage); }
    }

    /// <summary>Holds water up to its capacity; starts empty.</summary>
    public class CompWaterStorage : ThingComp
    {
        public float waterStorage;
        public CompProperties_WaterStorage Props => (CompProperties_WaterStorage)props;
        public void FillTank() => waterStorage = Props.capacity;
        public override void PostExposeData() { Scribe_Values.Look(ref waterStorage, "waterStorage"); }
    }
}
