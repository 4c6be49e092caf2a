/*
 * Resolves an exosuit melee projectile's hit into a spawned glower and optional vanilla and Combat
 * Extended explosions, then calls BulletCE's own Impact. Impact first picks one point. It is
 * either the hit cell's centre or, when the glower extension sets middleSpawn, the midpoint
 * between the launcher's cell and the hit cell. That single point drives the glower set-up, the
 * explosion cell, the explosion height and the suppression search. The def must carry
 * DefModExtension_Projectile_KurinGlower, because Impact and SpawnBullet read its fields without a
 * null check.
 */
using CombatExtended;
using CombatExtended.Utilities;
using KurinDeluxeEdition.KurinArmory.Glower;
using System.Collections.Generic;
using UnityEngine;
using Verse;

namespace KurinDeluxeEditionCE.Exosuit
{
    public class Bullet_KurinExosuitMelee : BulletCE
    {
        /// <summary>
        /// Centre of the launcher's current cell; only the middleSpawn case uses it.
        /// </summary>
        protected Vector3 origin2 => launcher.PositionHeld.ToVector3Shifted();
        protected Vector3 destination => PositionHeld.ToVector3Shifted();
        private DefModExtension_Projectile_KurinGlower kurinGlowerProjectileModExtension => def.GetModExtension<DefModExtension_Projectile_KurinGlower>();

        public override void Impact(Thing hitThing)
        {
            var destination = PositionHeld.ToVector3Shifted(); 

            if (kurinGlowerProjectileModExtension.middleSpawn)
            {
                // Example: a launcher in cell (10,10) and a hit in cell (20,10) have x/z centres
                // (10.5,10.5) and (20.5,10.5), so the midpoint is (15.5,10.5). Truncation then
                // puts the explosion in cell (15,10).
                destination = (this.destination + origin2) / 2F;
            }
            
            this.SpawnBullet(destination);

            var map = Map;

            // explode vanilla
            if (def.projectile.explosionEffect != null)
            {
                Effecter effecter = def.projectile.explosionEffect.Spawn();
                // A nonzero lifetime hands the effecter to the map's maintainer for that many
                // ticks. Otherwise it fires once and is cleaned up straight away. Either way it
                // sits at Position, not at the midpoint.
                if (def.projectile.explosionEffectLifetimeTicks != 0)
                {
                    map.effecterMaintainer.AddEffecterToMaintain(effecter, Position.ToVector3().ToIntVec3(), def.projectile.explosionEffectLifetimeTicks);
                }
                else
                {
                    effecter.Trigger(new TargetInfo(Position, map, false), new TargetInfo(Position, map, false));
                    effecter.Cleanup();
                }
            }

            // explode CE
            ProjectilePropertiesCE projectilePropertiesCE = def.projectile as ProjectilePropertiesCE;
            CompExplosiveCE compExplosiveCE = TryGetComp<CompExplosiveCE>();

            List<Thing> ignoredThings = new List<Thing>();
            // The CE block needs an explosive comp, or a positive explosion radius together with a
            // damage def. suppressionRadius starts at 3, plus 1.5 when neighbour cells are also
            // damaged, and grows by each low blast's radius.
            if (compExplosiveCE != null || (def.projectile.explosionRadius > 0f && def.projectile.damageDef != null))
            {
                float suppressionRadius = 3f + (def.projectile.applyDamageToExplosionCellsNeighbors ? 1.5f : 0f);

                // Ignore direct hits
                if (hitThing is Pawn pawn && pawn.Dead)
                {
                    // A pawn killed by the direct hit leaves a corpse, and that corpse is left out
                    // of the blast.
                    ignoredThings.Add(pawn.Corpse);
                }

                List<Pawn> suppressedPawns = new List<Pawn>();
                float damageDealt = 0f;
                // Direction from the firing origin to the projectile's current position, passed to
                // both explosion kinds.
                float? angle = origin.AngleTo(Vec2Position());
                if (def.projectile.explosionRadius > 0f)
                {
                    GenExplosionCE.DoExplosion(
                    position: destination.ToIntVec3(),
                    map: map,
                    radius: def.projectile.explosionRadius,
                    source: def.projectile.damageDef,
                    instigator: launcher,
                    damAmount: Mathf.FloorToInt(DamageAmount),
                    armorPenetration: AmmoUtility.GetExplosionArmorPenetration(def.projectile),
                    weapon: equipmentDef,
                    projectile: def,
                    explosionSound: def.projectile.soundExplode,
                    postExplosionSpawnThingDef: def.projectile.postExplosionSpawnThingDef,
                    postExplosionSpawnChance: def.projectile.postExplosionSpawnChance,
                    postExplosionSpawnThingCount: def.projectile.postExplosionSpawnThingCount,
                    postExplosionGasType: def.projectile.postExplosionGasType,
                    applyDamageToExplosionCellsNeighbors: def.projectile.applyDamageToExplosionCellsNeighbors,
                    preExplosionSpawnThingDef: def.projectile.preExplosionSpawnThingDef,
                    preExplosionSpawnChance: def.projectile.preExplosionSpawnChance,
                    preExplosionSpawnThingCount: def.projectile.preExplosionSpawnThingCount,
                    chanceToStartFire: def.projectile.explosionChanceToStartFire,
                    damageFalloff: def.projectile.explosionDamageFalloff,
                    direction: angle,
                    ignoredThings: ignoredThings,
                    postExplosionSpawnThingDefWater: def.projectile.postExplosionSpawnThingDefWater,
                    screenShakeFactor: def.projectile.screenShakeFactor,
                    height: destination.y
                    );
                    // Damage used only for danger reporting; a comp explosion below replaces it
                    // with the comp's base damage.
                    damageDealt = DamageAmount;

                    if (destination.y < 3f)
                    {
                        suppressionRadius += def.projectile.explosionRadius;

                        // Suppress nearby enemy pawns
                        if (projectilePropertiesCE.suppressionFactor > 0)
                        {
                            suppressedPawns.AddRange(destination.ToIntVec3().PawnsInRange(map, suppressionRadius));
                        }
                    }
                }
                if (compExplosiveCE != null)
                {
                    damageDealt = (compExplosiveCE.props as CompProperties_ExplosiveCE).damageAmountBase;
                    compExplosiveCE.Explode(this, destination, map, 1.0f, angle, ignoredThings);

                    if (destination.y < 3f)
                    {
                        suppressionRadius += (compExplosiveCE.props as CompProperties_ExplosiveCE).explosiveRadius;

                        // Suppress nearby enemy pawns
                        if (projectilePropertiesCE.suppressionFactor > 0)
                        {
                            // This range is 3 plus the comp's own radius. A pawn inside both this
                            // range and the earlier one is listed twice, so ApplySuppression runs
                            // on it twice.
                            suppressedPawns.AddRange(destination.ToIntVec3().PawnsInRange(map, 3f + (compExplosiveCE.props as CompProperties_ExplosiveCE).explosiveRadius));
                        }
                    }
                }

                foreach (Pawn p in suppressedPawns)
                {
                    ApplySuppression(p, 1.0f);
                }

                if (projectilePropertiesCE.dangerFactor > 0f)
                {
                    // Example: explosionRadius 2 without neighbour damage plus a comp of radius 1,
                    // both low: 3+2+1 = 6. Danger is then reported over 3 cells, weighted by the
                    // comp's base damage times dangerFactor.
                    DangerTracker.Notify_DangerRadiusAt(Position, suppressionRadius - 3f, damageDealt * projectilePropertiesCE.dangerFactor, true);
                }
            }

            // impact stuff
            base.Impact(hitThing);
        }


        public void SpawnBullet(Vector3 glowerPosition)
        {

            if (kurinGlowerProjectileModExtension.spawnThingDef != null)
            {
                // If spawnThingDef does not make a KurinGlower, the cast yields null and nothing
                // is spawned.
                var glower = ThingMaker.MakeThing(kurinGlowerProjectileModExtension.spawnThingDef) as KurinGlower;
                if (glower != null)
                {
                    glower.SetupGlower(
                        launcher, glowerPosition, kurinGlowerProjectileModExtension.glowerOffset);
                    // The glower goes into the projectile's own cell. glowerPosition reaches it
                    // only through SetupGlower, so in the midpoint case the two differ.
                    GenSpawn.Spawn(glower, PositionHeld, Map);
                }
            }
        }

        public void TriggerEffect(EffecterDef effect, Vector3 position)
        {
            TriggerEffect(effect, IntVec3.FromVector3(position));
        }

        public void TriggerEffect(EffecterDef effect, IntVec3 dest)
        {
            if (effect != null)
            {
                // One cell serves as both effecter targets; a null effect def does nothing.
                var target = new TargetInfo(dest, Map);
                var effector = effect.Spawn();
                effector.Trigger(target, target);
                effector.Cleanup();
            }
        }
    }
}
