/*
 * Social thought worker that activates stage 0 toward living humanlike pawns whose faction def is
 * marked as a permanent enemy.
 */
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.ThoughtWorker_Kurin
{
    // Disapprove of humanlike members of permanently hostile factions.
    public class ThoughtWorker_CriminalScumOpinion : ThoughtWorker
    {
        protected override ThoughtState CurrentSocialStateInternal(Pawn pawn, Pawn other)
        {
            if (!other.RaceProps.Humanlike || other.Dead)
            {
                // A bool converts to an inactive ThoughtState; pawns with no faction reach the
                // same result below.
                return false;
            }
            if (other.Faction != null)
            {
                if (other.Faction.def.permanentEnemy == true)
                {
                    return ThoughtState.ActiveAtStage(0);
                }
            }
            return false;
        }
    }
}
