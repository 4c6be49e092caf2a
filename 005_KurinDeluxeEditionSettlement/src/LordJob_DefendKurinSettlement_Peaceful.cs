using KurinDeluxeEdition;
using RimWorld;
using Verse;
using Verse.AI;

namespace KurinDeluxeEditionSettlement
{
    /// <summary>The garrison of a settlement at peace: the same lord with the peaceful defend duty.</summary>
    public class LordJob_DefendKurinSettlement_Peaceful : LordJob_DefendKurinSettlement
    {
        public LordJob_DefendKurinSettlement_Peaceful() { }

        public LordJob_DefendKurinSettlement_Peaceful(Faction faction, IntVec3 baseCenter, bool attackWhenPlayerBecameEnemy)
            : base(faction, baseCenter, attackWhenPlayerBecameEnemy) { }

        protected override DutyDef Duty => KurinDefOf.KurinSettlement_DefendDuty_Peaceful;
    }
}
