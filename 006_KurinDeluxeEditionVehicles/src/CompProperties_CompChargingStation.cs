/*
 * Holds a charging station's settings, a per-tick recharge amount, and ties them to
 * CompChargingStation.
 */
using Verse;

namespace KurinDeluxeEditionVehicles
{
    public class CompProperties_CompChargingStation : CompProperties
    {
        public float rechargePerTick;

        public CompProperties_CompChargingStation()
        {
            // Sets which component class the game instantiates for these properties.
            compClass = typeof(CompChargingStation);
        }
    }
}
