/*
 * Static yes-or-no checks on a pawn's current condition: low mood, high mood, asleep, in pain,
 * drafted or in a mental state. Each check reads one value from the pawn's needs, job driver,
 * health or status and compares it with a threshold.
 */
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    public static class KurinRender_Utility
    {
        public static bool IsPawnInLowMood(Pawn pawn)
        {
            // Low mood means the mood level is at or below the minor mental break threshold.
            if (pawn.needs != null && pawn.needs.mood.CurLevel <= pawn.mindState.mentalBreaker.BreakThresholdMinor)
            {
                return true;
            }
            return false;
        }
        public static bool IsPawnHappy(Pawn pawn)
        {
            // This uses the mood as a fraction of its bar. For example, 0.8 exactly returns false
            // and 0.81 returns true.
            if (pawn.needs != null && pawn.needs.mood.CurLevelPercentage > 0.8f)
            {
                return true;
            }
            return false;
        }
        public static bool IsPawnEepy(Pawn pawn)
        {
            // This is true only when there is a current job and its driver reports that the pawn
            // is asleep.
            if (pawn.CurJob != null && pawn.jobs.curDriver != null && pawn.jobs.curDriver.asleep)
            {
                return true;
            }
            return false;
        }
        public static bool IsPawnInPain(Pawn pawn)
        {
            // Total pain must be strictly above 0.5, so 0.5 itself returns false.
            if (pawn.health.hediffSet.PainTotal > 0.5f)
            {
                return true;
            }
            return false;
        }
        public static bool IsPawnDrafted(Pawn pawn) { return pawn.Drafted; }
        public static bool IsPawnInMentalState(Pawn pawn) { return pawn.InMentalState; }
    }
}
