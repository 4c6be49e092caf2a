using Verse;

namespace KurinDeluxeEdition.KurinArmory.FragmentProjectile
{
    public class DefModExtension_KurinFragmentProjectile : DefModExtension
    {
        /// <summary>
        /// Define tick before projectile reach destination to detonate.
        /// </summary>
        public int preImpactDetonate; // Define tick to detonate before impact/reach destination.
  

        /// <summary>
        /// Define amount and spread of the materials to be spawned.
        /// </summary>
        public int fragmentAmount; // Amount of the materials to be spawned.
        /// <summary>
        /// Whole-cell radius, also used for the default fragment count.
        /// </summary>
        public int fragmentSpreadRadius; // Fragment cell radius to be spread.
        /// <summary>
        /// Must be a Projectile def, since spawned fragments are cast to Projectile.
        /// </summary>
        public ThingDef fragmentThingDef; // Define which fragment to be spawned.

        /// <summary>
        /// Added NotifyNearbyPawnsOfDangerousExplosive to customize pawn reaction to explosion.
        /// </summary>
        public bool notifyNearbyPawns;

        /// <summary>
        /// Add extra smoke.
        /// </summary>
        public bool emitSmoke;
    }
}
