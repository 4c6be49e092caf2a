using KurinDeluxeEdition;
using RimWorld;
using Verse;
using Verse.AI;
using Verse.AI.Group;

namespace KurinDeluxeEditionSettlement
{
    /// <summary>
    /// The garrison of a Republic settlement: its pawns defend around the settlement's centre.
    /// When attackWhenPlayerBecameEnemy is set, they turn to assault the player's colony once the
    /// player becomes hostile to the faction.
    /// </summary>
    public class LordJob_DefendKurinSettlement : LordJob
    {
        private Faction faction;
        private IntVec3 baseCenter;
        private bool attackWhenPlayerBecameEnemy;

        public LordJob_DefendKurinSettlement() { }

        public LordJob_DefendKurinSettlement(Faction faction, IntVec3 baseCenter, bool attackWhenPlayerBecameEnemy)
        {
            this.faction = faction;
            this.baseCenter = baseCenter;
            this.attackWhenPlayerBecameEnemy = attackWhenPlayerBecameEnemy;
        }

        protected virtual DutyDef Duty => KurinDefOf.KurinSettlement_DefendDuty;

        public override StateGraph CreateGraph()
        {
            var graph = new StateGraph();
            var duty = new LordToil_KurinSettlement(Duty, baseCenter);
            graph.AddToil(duty);
            if (attackWhenPlayerBecameEnemy)
            {
                var assault = new LordToil_AssaultColony();
                graph.AddToil(assault);
                var transition = new Transition(duty, assault);
                transition.AddTrigger(new Trigger_BecamePlayerEnemy());
                graph.AddTransition(transition);
            }
            return graph;
        }

        public override void ExposeData()
        {
            Scribe_References.Look(ref faction, "faction");
            Scribe_Values.Look(ref baseCenter, "baseCenter");
            Scribe_Values.Look(ref attackWhenPlayerBecameEnemy, "attackWhenPlayerBecameEnemy");
        }
    }

    /// <summary>Gives each pawn of the lord the duty, centred on the settlement.</summary>
    public class LordToil_KurinSettlement : LordToil
    {
        private readonly DutyDef duty;
        private readonly IntVec3 baseCenter;

        public LordToil_KurinSettlement(DutyDef duty, IntVec3 baseCenter)
        {
            this.duty = duty;
            this.baseCenter = baseCenter;
        }

        public override void UpdateAllDuties()
        {
            foreach (var pawn in lord.ownedPawns)
            {
                pawn.mindState.duty = new PawnDuty(duty, baseCenter);
            }
        }
    }
}
