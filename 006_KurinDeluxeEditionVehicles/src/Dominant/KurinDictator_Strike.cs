using Verse;

namespace KurinDeluxeEditionVehicles.Dominant
{
    /// <summary>The warhead's strike: on its first tick it is gone in a blast whose radius is a tenth of its yield.</summary>
    public class KurinDictator_Strike : ThingWithComps
    {
        public float yield = 100f;

        public override void Tick()
        {
            Map map = Map;
            IntVec3 cell = Position;
            Destroy();
            GenExplosion.DoExplosion(cell, map, yield / 10f, KurinVehicleDefOf.Kurin_Damage_Huge_Blast, null, (int)yield);
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref yield, "yield", 100f);
        }
    }
}
