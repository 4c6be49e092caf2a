/*
 * Holds shared drawing helpers for a vehicle: a sign picked from the vehicle's rotation and a set
 * of materials and graphics built once when the class initializes. Callers read the fields
 * directly; nothing here changes after startup.
 */
using Vehicles;
using Verse;

namespace KurinDeluxeEditionVehicles.Dominant
{
	/// <summary>
	/// This attribute makes RimWorld run the static initializers during startup loading on the main
	/// thread, which material creation needs.
	/// </summary>
	[StaticConstructorOnStartup]
	public static class KurinDominant_Utility
	{
		public static float GetLayerForDeployedMissile(VehiclePawn vehicle)
		{
			// Only rotation value 2 yields -1; every other rotation yields 1.
			if (vehicle.FullRotation.AsInt == 2)
            {
				return -1f;
			}
			return 1f;
        }
		 
		public static readonly UnityEngine.Material nozzleFlame = MaterialPool.MatFrom("Kurin/Misc/Engine/Texture", ShaderDatabase.MoteGlow, UnityEngine.Color.white);
		public static readonly UnityEngine.Material missile = MaterialPool.MatFrom("Kurin/Projectile/Dictator_Missile/Texture_Launch", ShaderDatabase.Cutout, UnityEngine.Color.white);
        public static readonly Graphic missileSplodeTex = GraphicDatabase.Get<Graphic_Single>("Kurin/Misc/Texture_Splode", ShaderDatabase.MoteGlow, new UnityEngine.Vector2(20, 20), UnityEngine.Color.white);
        /// <summary>
        /// Field initializers run in declaration order, so missileSplodeTex above is already built
        /// when this reads it.
        /// </summary>
        public static readonly UnityEngine.Material missileSplode = missileSplodeTex.MatSingle;
        /// <summary>
        /// Uses the same texture as missileSplode but with the Tornado render queue.
        /// </summary>
        public static readonly UnityEngine.Material mushrumSplode = MaterialPool.MatFrom("Kurin/Misc/Texture_Splode", ShaderDatabase.MoteGlow, MapMaterialRenderQueues.Tornado);
        public static readonly Graphic mushrumSmokeTex = GraphicDatabase.Get<Graphic_Random>("Kurin/Misc/Smoke", ShaderDatabase.Transparent, new UnityEngine.Vector2(20, 20), UnityEngine.Color.white);
        /// <summary>
        /// Also depends on the field above.
        /// </summary>
        public static readonly UnityEngine.Material mushrumSmoke = mushrumSmokeTex.MatSingle;
        public static readonly UnityEngine.Material fireGlow = MaterialPool.MatFrom("Things/Mote/FireGlow", ShaderDatabase.MoteGlow, MapMaterialRenderQueues.Tornado);
        public static readonly UnityEngine.Material shadow = MaterialPool.MatFrom("Things/Skyfaller/SkyfallerShadowCircle", ShaderDatabase.Mote);
    }
}
