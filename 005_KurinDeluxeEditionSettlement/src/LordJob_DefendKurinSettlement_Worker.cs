using KurinDeluxeEdition;
using RimWorld;
using Verse;
using Verse.AI;

namespace KurinDeluxeEditionSettlement
{
    /// <summary>The workers of a settlement: the same lord with the worker duty.</summary>
    public class LordJob_DefendKurinSettlement_Worker : LordJob_DefendKurinSettlement
    {
        public LordJob_DefendKurinSettlement_Worker() { }

        public LordJob_DefendKurinSettlement_Worker(Faction faction, IntVec3 baseCenter, bool attackWhenPlayerBecameEnemy)
            : base(faction, baseCenter, attackWhenPlayerBecameEnemy) { }

        protected override DutyDef Duty => KurinDefOf.KurinSettlement_WorkerDuty;
    }
}
