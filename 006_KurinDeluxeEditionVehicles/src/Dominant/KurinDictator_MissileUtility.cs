/*
 * Builds, once, the shared materials and graphics for drawing the missile, its engine flame,
 * explosions, smoke, fire glow and ground shadow. Each is a static readonly field, so all callers
 * share one instance.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace KurinDeluxeEditionVehicles.Dominant
{
    /// <summary>
    /// This attribute has the game run these initializers during startup on the main thread, where
    /// textures may be loaded.
    /// </summary>
    [StaticConstructorOnStartup]
    public static class KurinDictator_MissileUtility
    {
        public static readonly Material nozzleFlame = MaterialPool.MatFrom("Kurin/Misc/Engine/Texture", ShaderDatabase.MoteGlow, Color.white);
        public static readonly Material missile = MaterialPool.MatFrom("Kurin/Projectile/Dictator_Missile/Texture_Launch", ShaderDatabase.Cutout, Color.white);
        public static readonly Graphic missileSplodeTex = GraphicDatabase.Get<Graphic_Single>("Kurin/Misc/Texture_Splode", ShaderDatabase.MoteGlow, new Vector2(20f, 20f), Color.white);
        /// <summary>
        /// Static fields initialize in written order, so missileSplodeTex must stay declared above
        /// this line.
        /// </summary>
        public static readonly Material missileSplode = missileSplodeTex.MatSingle;
        /// <summary>
        /// Reuses the explosion texture but draws it in the Tornado render queue.
        /// </summary>
        public static readonly Material mushrumSplode = MaterialPool.MatFrom("Kurin/Misc/Texture_Splode", ShaderDatabase.MoteGlow, MapMaterialRenderQueues.Tornado);
        public static readonly Graphic mushrumSmokeTex = GraphicDatabase.Get<Graphic_Random>("Kurin/Misc/Smoke", ShaderDatabase.Transparent, new Vector2(20f, 20f), Color.white);
        /// <summary>
        /// Same ordering rule: mushrumSmokeTex must be initialized first.
        /// </summary>
        public static readonly Material mushrumSmoke = mushrumSmokeTex.MatSingle;
        public static readonly Material fireGlow = MaterialPool.MatFrom("Things/Mote/FireGlow", ShaderDatabase.MoteGlow, MapMaterialRenderQueues.Tornado);
        public static readonly Material shadow = MaterialPool.MatFrom("Things/Skyfaller/SkyfallerShadowCircle", ShaderDatabase.Mote);
    }
}
