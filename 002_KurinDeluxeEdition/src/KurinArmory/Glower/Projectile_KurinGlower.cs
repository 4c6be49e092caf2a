/*
 * Flies a projectile that eases along its ground path, draws along a capped arc plus a
 * configurable height offset, optionally trails smoke, and on impact spawns a glower thing at its
 * cell before exploding. ExactPosition uses the eased distance, while DrawAt lifts the drawn image
 * by the arc height and the offset's z share. Impact calls SpawnGlower first, whether or not a
 * shield blocked the hit, then Explode only when unblocked, then the base impact. Settings come
 * from a projectile mod extension read on each access.
 */
using System;
using UnityEngine;
using RimWorld;
using Verse;
using Verse.Sound;

namespace KurinDeluxeEdition.KurinArmory.Glower
{
    /// <summary>
    /// A remake of RimWorld.Projectile adjusted for Glower.
    /// </summary>
    public class Projectile_KurinGlower : Projectile
    {
        #region Adjustment
        /// <summary>
        /// Define a brand new property
        /// </summary>
        public float GlowerDistanceCovered => EaseOutCubic(Mathf.Clamp01(1f - ticksToImpact / (float)StartingTicksToImpact));
        /// <summary>
        /// Redefine a brand new property for GlowerArcHeight
        /// </summary>
        public float GlowerArcHeight => GlowerArcHeightFactor * GenMath.InverseParabola(DistanceCoveredFractionArc);
        /// <summary>
        /// Returns a adjusted height based on Z value of GlowerOffset.
        /// </summary>
        protected float GlowerHeightAdjustment => (kurinGlowerProjectileModExtension?.glowerOffset.z ?? 0f) * DistanceCoveredFraction;
        /// <summary>
        /// Read modExtension.
        /// </summary>
        private DefModExtension_Projectile_KurinGlower kurinGlowerProjectileModExtension => def.GetModExtension<DefModExtension_Projectile_KurinGlower>();
        /// <summary>
        /// Redefine a brand new property for GlowerArcHeight
        /// </summary>
        public float GlowerArcHeightFactor
        {
            get
            {
                // Caps the arc so its height factor is at most 0.2 times the horizontal flight
                // distance. Comparing squares avoids a square root unless capping is needed.
                float arcHeightFactor = def.projectile.arcHeightFactor;
                float f = GenGeo.MagnitudeHorizontalSquared(destination - origin);
                if (arcHeightFactor * arcHeightFactor > f * 0.2f * 0.2f)
                {
                    // Example: a flight of 10 cells gives f = 100. A factor of 3 gives 9 > 4, so
                    // it becomes 2.
                    arcHeightFactor = Mathf.Sqrt(f) * 0.2f;
                }

                return arcHeightFactor;
            }
        }
        /// <summary>
        /// Replace ExactPosition to use GlowerDistanceCovered.
        /// </summary>
        public override Vector3 ExactPosition
        {
            get
            {
                // Ground progress uses the eased fraction, so at half the flight time the
                // projectile is already 87.5% of the way there. Height is set to the def's
                // altitude rather than the origin's.
                Vector3 groundOffset = (destination - origin).Yto0() * GlowerDistanceCovered;
                return origin.Yto0() + groundOffset + Vector3.up * def.Altitude;
            }
        }
        /// <summary>
        /// Redefine Tick to add Smoke Emitter.
        /// </summary>
        public override void Tick()
        {
            base.Tick();
            // Emits smoke every third game tick at the draw position, shifted by the offset's z
            // share.
            if (kurinGlowerProjectileModExtension.emitSmoke && Find.TickManager.TicksGame % 3 == 0)
            {
                Vector3 vectorf = this.DrawPos;
                Vector3 vectorrel = new Vector3(0, 0, GlowerHeightAdjustment);
                FleckMaker.ThrowSmoke(vectorf + vectorrel, base.Map, Rand.Range(0.25f, 1.5f));
            }
        }
        /// <summary>
        /// Modify Impact to spawn Glower.
        /// </summary>
        /// <param name="hitThing"></param>
        /// <param name="blockedByShield"></param>
        protected override void Impact(Thing hitThing, bool blockedByShield)
        {
            Vector3 position = PositionHeld.ToVector3Shifted();
            // Spawns before the shield check, so a blocked projectile still leaves a glower.
            SpawnGlower(position);
            if (!blockedByShield)
            {
                Explode();
                landed = true;
            }
            base.Impact(hitThing, blockedByShield);
        }
        /// <summary>
        /// Redefine DrawAt to add Z-Axis adjustment.
        /// </summary>
        /// <param name="drawLoc"></param>
        /// <param name="flip"></param>
        protected override void DrawAt(Vector3 drawLoc, bool flip = false)
        {
            // Arc height follows the base arc fraction, not the eased fraction that drives the
            // ground position.
            float arcHeight = GlowerArcHeight;
            Vector3 pos = drawLoc;
            pos.z += arcHeight;
            // Adds glowerOffset.z scaled by the linear covered fraction, so an offset z of 2 lifts
            // the image by 1 at the halfway point.
            pos.z += GlowerHeightAdjustment;
            Quaternion exactRotation = ExactRotation;
            // useGraphicClass draws through the def's graphic with the flight rotation. Otherwise
            // a plain mesh of the def's draw size is drawn with DrawMat.
            if (def.projectile.useGraphicClass)
            {
                Graphic.Draw(pos, Rotation, this, exactRotation.eulerAngles.y);
            }
            else
            {
                Graphics.DrawMesh(MeshPool.GridPlane(def.graphicData.drawSize), pos, exactRotation, DrawMat, 0);
            }
        }
        /// <summary>
        /// Spawn Glower.
        /// </summary>
        /// <param name="vector"></param>
        public void SpawnGlower(Vector3 vector)
        {
            // Nothing spawns when no def is set or when the made thing is not a KurinGlower.
            if (kurinGlowerProjectileModExtension.spawnThingDef != null)
            {
                KurinGlower thing = ThingMaker.MakeThing(kurinGlowerProjectileModExtension.spawnThingDef) as KurinGlower;
                if (thing != null)
                {
                    // Set up before spawning, with the launcher, the impact cell's center and the
                    // configured offset.
                    thing.SetupGlower(launcher, vector, kurinGlowerProjectileModExtension.glowerOffset);
                    GenSpawn.Spawn(thing, PositionHeld, base.Map);
                }
            }
        }
        /// <summary>
        /// EaseOutCubic
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static float EaseOutCubic(float x)
        {
            // Computes 1 − (1 − x)³. x = 0.5 gives 0.875 and x = 1 gives 1, so movement is fast
            // early and slows toward the target.
            return (float)(1 - Math.Pow(1 - x, 3));
        }
        #endregion
        #region Explosion
        /// <summary>
        /// Plays the explosion effect, then runs a vanilla explosion only when the radius is above
        /// zero. Unlike the fragment bullet, it gives no pawn warning and throws no fragments.
        /// </summary>
        protected virtual void Explode()
        {
            Map map = Map;
            if (this.def.projectile.explosionEffect != null)
            {
                Effecter effecter = this.def.projectile.explosionEffect.Spawn();
                if (this.def.projectile.explosionEffectLifetimeTicks != 0)
                {
                    // A nonzero lifetime keeps the effecter alive through the map's maintainer;
                    // zero triggers it and cleans it up immediately.
                    map.effecterMaintainer.AddEffecterToMaintain(effecter, base.Position.ToVector3().ToIntVec3(), this.def.projectile.explosionEffectLifetimeTicks);
                }
                else
                {
                    effecter.Trigger(new TargetInfo(base.Position, map), new TargetInfo(base.Position, map));
                    effecter.Cleanup();
                }
            }

            IntVec3 position = base.Position;
            float explosionRadius = this.def.projectile.explosionRadius;
            DamageDef damageDef = this.def.projectile.damageDef;
            Thing launcher = this.launcher;
            int damageAmount = this.DamageAmount;
            float armorPenetration = this.ArmorPenetration;
            SoundDef soundExplode = this.def.projectile.soundExplode;
            ThingDef equipmentDef = this.equipmentDef;
            ThingDef def = this.def;
            Thing intendedTarget = this.intendedTarget.Thing;
            // Filth is the fallback when no post-explosion spawn def is set.
            ThingDef postExplosionSpawnThingDef = this.def.projectile.postExplosionSpawnThingDef ?? this.def.projectile.filth;
            ThingDef postExplosionSpawnThingDefWater = this.def.projectile.postExplosionSpawnThingDefWater;
            float postExplosionSpawnChance = this.def.projectile.postExplosionSpawnChance;
            int postExplosionSpawnThingCount = this.def.projectile.postExplosionSpawnThingCount;
            GasType? postExplosionGasType = this.def.projectile.postExplosionGasType;
            ThingDef preExplosionSpawnThingDef = this.def.projectile.preExplosionSpawnThingDef;
            float preExplosionSpawnChance = this.def.projectile.preExplosionSpawnChance;
            int preExplosionSpawnThingCount = this.def.projectile.preExplosionSpawnThingCount;
            if (this.def.projectile.explosionRadius > 0f)
            {
                bool applyDamageToExplosionCellsNeighbors = this.def.projectile.applyDamageToExplosionCellsNeighbors;
                ThingDef preExplosionSpawnThingDef2 = preExplosionSpawnThingDef;
                float preExplosionSpawnChance2 = preExplosionSpawnChance;
                int preExplosionSpawnThingCount2 = preExplosionSpawnThingCount;
                float explosionChanceToStartFire = this.def.projectile.explosionChanceToStartFire;
                bool explosionDamageFalloff = this.def.projectile.explosionDamageFalloff;
                // The explosion direction is the flat angle from origin to destination.
                float? direction = new float?(origin.AngleToFlat(destination));
                 FloatRange? affectedAngle = default(FloatRange?);
                float damageFalloffFromExplosionPropagationSpeed = this.def.projectile.damageDef.expolosionPropagationSpeed;
                float screenShakeFactor = this.def.projectile.screenShakeFactor;
                GenExplosion.DoExplosion(position, map, explosionRadius, damageDef, launcher, damageAmount, armorPenetration, soundExplode, equipmentDef, def, intendedTarget, postExplosionSpawnThingDef, postExplosionSpawnChance, postExplosionSpawnThingCount, postExplosionGasType, applyDamageToExplosionCellsNeighbors, preExplosionSpawnThingDef2, preExplosionSpawnChance2, preExplosionSpawnThingCount2, explosionChanceToStartFire, explosionDamageFalloff, direction, null, affectedAngle, def.projectile.doExplosionVFX, damageFalloffFromExplosionPropagationSpeed, 0f, true, postExplosionSpawnThingDefWater, screenShakeFactor);
            }
        }
        #endregion
    }
}
