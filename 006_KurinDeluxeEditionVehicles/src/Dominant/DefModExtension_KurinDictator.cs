/*
 * Def extension listing the fleck bursts a flying missile throws.
 */
using System.Collections.Generic;
using Verse;
using Vehicles;

namespace KurinDeluxeEditionVehicles.Dominant
{
    public class DefModExtension_KurinDictator : DefModExtension
    {
        public List<FleckOneShot> fleckOneShots;
    }
}
