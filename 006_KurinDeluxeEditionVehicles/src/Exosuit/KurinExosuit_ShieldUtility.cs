/*
 * Loads the shield bubble materials and builds the solid-colour shield bar textures once, as
 * shared static fields. The shield gizmo picks its bar fill from the low, safe and full textures,
 * drawn over the clear empty one.
 */
using UnityEngine;
using Verse;

namespace KurinDeluxeEditionVehicles.Exosuit;

/// <summary>
/// StaticConstructorOnStartup makes RimWorld run these initialisers at startup on the main thread,
/// where material and texture creation has to happen.
/// </summary>
[StaticConstructorOnStartup]
public class KurinExosuit_ShieldUtility
{
    public static readonly Material VanillaBubbleMat = MaterialPool.MatFrom("Other/ShieldBubble", ShaderDatabase.Transparent);

    public static readonly Material BubbleMat = MaterialPool.MatFrom("Kurin/Misc/Energy_Shield/Texture", ShaderDatabase.Transparent);

    public static readonly Material BubbleMatPulsed = MaterialPool.MatFrom("Kurin/Misc/Energy_Shield_Pulsed/Texture", ShaderDatabase.Transparent);

    public static readonly Material BubbleMatLow = MaterialPool.MatFrom("Kurin/Misc/Energy_Shield_Low/Texture", ShaderDatabase.Transparent);

    public static readonly Material BubbleMatLowPulsed = MaterialPool.MatFrom("Kurin/Misc/Energy_Shield_Low_Pulsed/Texture", ShaderDatabase.Transparent);

    public static readonly Texture2D LowShieldBarTex = SolidColorMaterials.NewSolidColorTexture(new Color(0.56f, 0.35f, 0.43f));

    public static readonly Texture2D SafeShieldBarTex = SolidColorMaterials.NewSolidColorTexture(new Color(0.33f, 0.59f, 0.58f));

    public static readonly Texture2D FullShieldBarTex = SolidColorMaterials.NewSolidColorTexture(new Color(0.2f, 0.2f, 0.24f));

    public static readonly Texture2D EmptyShieldBarTex = SolidColorMaterials.NewSolidColorTexture(Color.clear);
}
