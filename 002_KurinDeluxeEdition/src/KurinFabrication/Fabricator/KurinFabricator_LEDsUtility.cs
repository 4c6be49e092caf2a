/*
 * Draws a flat square mesh with a given material, position and rotation; the drawing utility for
 * the LED materials.
 */
using RimWorld;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.Fabricator;

[StaticConstructorOnStartup]
public static class KurinFabricator_LEDsUtility
{
    public static void DrawLED(Vector3 p, Quaternion r, Material mat)
    {
        // Graphics.DrawMesh only queues the mesh for the current frame, so the caller must call
        // this every frame the LED should stay visible; 100 is the Unity render layer passed to
        // it.
        Graphics.DrawMesh(MeshPool.plane10, p, r, mat, 100);
    }
}
