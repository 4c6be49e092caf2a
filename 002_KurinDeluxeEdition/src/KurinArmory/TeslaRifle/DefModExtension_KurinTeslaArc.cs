/*
 * Holds def-attached settings for Kurin tesla arc visuals and the tesla rifle bullet.
 */
using HarmonyLib;
using RimWorld;
using Verse;
using System.Collections.Generic;
using UnityEngine;

using Verse.Sound;
using System.Reflection.Emit;
namespace KurinDeluxeEdition.KurinArmory.TeslaRifle
{
    /// <summary>
    /// Visual settings read from XML. Defaults are duration 100, flickerDuration 5, strength, size
    /// and width of 1, and gap of -1.
    /// </summary>
    public class DefModExtension_KurinTeslaArc : DefModExtension
    {
        public string texPath;

        public bool fading;

        public List<Material> materials = new List<Material>();

        public int duration = 100;

        public int flickerDuration = 5;

        public float strength = 1f;

        public float size = 1f;

        public float width = 1f;

        public float gap = -1f;
    }
    /// <summary>
    /// Attached to a bullet def; it names shotThingDef and a barrelLength that defaults to 1.
    /// </summary>
    public class DefModExtension_Bullet_KurinTeslaArc : DefModExtension
    {
        public ThingDef shotThingDef;
        public float barrelLength = 1f;
    }
}
