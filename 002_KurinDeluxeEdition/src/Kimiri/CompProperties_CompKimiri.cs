using Verse;

namespace KurinDeluxeEdition.Kimiri
{
    public class CompProperties_CompKimiri : CompProperties
    {
        /// <summary>
        /// Nutrition eaten is divided by this to give energy.
        /// </summary>
        public float energyFromFoodDenominator;

        public CompProperties_CompKimiri()
        {
            compClass = typeof(CompKimiri);
        }
    }
}
