/*
 * Carries the shearing interval in days and the full wool amount, and binds CompLilinShearable as
 * the comp class.
 */
using Verse;

namespace KurinDeluxeEdition.Lilin
{
    public class CompProperties_CompLilinShearable : CompProperties
    {
        public int shearIntervalDays;

        public int woolAmount = 1;

        public CompProperties_CompLilinShearable()
        {
            compClass = typeof(CompLilinShearable);
        }
    }
}
