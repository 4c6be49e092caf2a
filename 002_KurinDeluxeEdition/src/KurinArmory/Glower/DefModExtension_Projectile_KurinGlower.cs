/*
 * Mod extension whose public fields are filled from a def's XML; each defaults to off, zero or
 * null.
 */
using Verse;
using UnityEngine;
using RimWorld;

namespace KurinDeluxeEdition.KurinArmory.Glower
{
    public class DefModExtension_Projectile_KurinGlower : DefModExtension
    {
		public bool emitSmoke = false;
		public bool middleSpawn = false;
		public Vector3 glowerOffset = Vector3.zero;
		public ThingDef spawnThingDef = null;
	}
}
