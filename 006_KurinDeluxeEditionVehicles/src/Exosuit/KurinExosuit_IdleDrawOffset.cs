/*
 * Holds one draw offset per cardinal facing, used to place a turret's idle graphic. The copy
 * constructor duplicates all four vectors from another instance.
 */
using UnityEngine;
using Verse;

namespace KurinDeluxeEditionVehicles.Exosuit
{
    public class KurinExosuit_IdleDrawOffset
    {
        public Vector3 north;
        public Vector3 south;
        public Vector3 east;
        public Vector3 west;

        public KurinExosuit_IdleDrawOffset()
        {
            
        }

        public KurinExosuit_IdleDrawOffset(KurinExosuit_IdleDrawOffset reference)
        {
            north = reference.north;
            east = reference.east;
            south = reference.south;
            west = reference.west;
        }
    }
}
