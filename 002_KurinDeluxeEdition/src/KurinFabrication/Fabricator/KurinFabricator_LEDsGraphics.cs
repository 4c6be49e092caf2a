/*
 * Holds three glowing LED materials (red, blue, yellow) built once from texture paths with the
 * MoteGlow shader, so draw code can reuse them instead of creating materials every frame.
 */
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.Fabricator;

[StaticConstructorOnStartup]
public static class KurinFabricator_LEDsGraphics
{
    public static readonly Material redLED = MaterialPool.MatFrom("Kurin/LED/RedLED/Texture", ShaderDatabase.MoteGlow);

    public static readonly Material blueLED = MaterialPool.MatFrom("Kurin/LED/BlueLED/Texture",
        ShaderDatabase.MoteGlow);

    public static readonly Material yellowLED = MaterialPool.MatFrom("Kurin/LED/YellowLED/Texture",
        ShaderDatabase.MoteGlow);
}
