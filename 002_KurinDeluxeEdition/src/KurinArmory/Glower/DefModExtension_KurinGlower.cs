/*
 * Holds glow settings read from a def: a texture path, rotation, strength and size, an emission
 * duration with optional fading, flicker duration and order, and a material list that starts
 * empty.
 */
using System.Collections.Generic;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinArmory.Glower
{
    public class DefModExtension_KurinGlower : DefModExtension
    {
        //Tex
        public string texPath;
        //Size
        public float rotation = 0;
        public float strength = 1f;
        public float size = 1f;

        //Emission
        public int duration = 100;
        public bool fading = false;

        public int flickerDuration = 5;
        public bool inOrder = false;

        public List<Material> materials = new List<Material>();
    }
}
