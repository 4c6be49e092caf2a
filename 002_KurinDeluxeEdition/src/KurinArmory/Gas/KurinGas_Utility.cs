/*
 * Spawns glow flecks for the gas. The fire and frost versions pick a random point near the given
 * position, check that it can hold motes and is in bounds, then create a slowly drifting, spinning
 * fleck of a named def through a shared builder.
 */
using System;
using Verse;
using UnityEngine;
using RimWorld;

namespace KurinDeluxeEdition.KurinArmory.Gas
{
    public static class KurinGas_Utility
    {
        /// <summary>
        /// Build fleck creation data for a static fleck.
        /// </summary>
        public static FleckCreationData GetDataStatic(Vector3 loc, Map map, FleckDef fleckDef, float scale = 1f)
        {
            // The map argument is not used when building the data.
            FleckCreationData result = default(FleckCreationData);
            result.def = fleckDef;
            result.spawnPosition = loc;
            result.scale = scale;
            result.ageTicksOverride = -1;
            return result;
        }

        /// <summary>
        /// Throw Fire Glow Particle
        /// </summary>
        public static void ThrowFireGlow(Vector3 c, Map map, float size)
        {
            Vector3 loc = c;
            if (loc.ShouldSpawnMotesAt(map, true))
            {
                // Offsets the point by up to half of size each way on x and z: size 1 stays within
                // ±0.5 of c, and size 1.5 within ±0.75. The bounds check follows because this
                // shift can leave the map.
                loc += size * new Vector3(Rand.Value - 0.5f, 0f, Rand.Value - 0.5f);
                if (loc.InBounds(map))
                {
                    // The fleck def is looked up by name without logging a failure. Scale grows
                    // with size, from 4 to 6 for size 1.
                    FleckCreationData dataStatic = GetDataStatic(loc, map, DefDatabase<FleckDef>.GetNamedSilentFail("Kurin_Fleck_Glow_Fire"), Rand.Range(4f, 6f) * size);
                    dataStatic.rotationRate = Rand.Range(-3f, 3f);
                    // Drifts in a random direction at 0.12 speed while spinning at up to 3 either
                    // way.
                    dataStatic.velocityAngle = Rand.Range(0, 360);
                    dataStatic.velocitySpeed = 0.12f;
                    map.flecks.CreateFleck(dataStatic);
                }
            }
        }

        /// <summary>
        /// Throw Frost Glow Particle
        /// </summary>
        public static void ThrowFrostGlow(Vector3 c, Map map, float size)
        {
            Vector3 loc = c;
            if (loc.ShouldSpawnMotesAt(map, true))
            {
                // Same offset, scale and motion as the fire glow; only the fleck def differs.
                loc += size * new Vector3(Rand.Value - 0.5f, 0f, Rand.Value - 0.5f);
                if (loc.InBounds(map))
                {
                    FleckCreationData dataStatic = GetDataStatic(loc, map, DefDatabase<FleckDef>.GetNamedSilentFail("Kurin_Fleck_Glow_Frost"), Rand.Range(4f, 6f) * size);
                    dataStatic.rotationRate = Rand.Range(-3f, 3f);
                    dataStatic.velocityAngle = Rand.Range(0, 360);
                    dataStatic.velocitySpeed = 0.12f;
                    map.flecks.CreateFleck(dataStatic);
                }
            }
        }
    }
}
