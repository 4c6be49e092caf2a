/*
 * Def extension with two flags, both true by default, for female and male suitability.
 */
using AlienRace;
using Verse;

namespace KurinDeluxeEdition.KurinApparel
{
    public class DefModExtension_GenderCheck : DefModExtension
    {
        public bool situableForFemale = true;
        public bool situableForMale = true;
    }
}
