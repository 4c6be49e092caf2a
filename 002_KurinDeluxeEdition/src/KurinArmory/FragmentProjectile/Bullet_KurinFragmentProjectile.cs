/*
 * Flies a bullet that explodes on impact, or early when a set number of ticks remain in its
 * flight, and then scatters fragment projectiles around its destination. Per-def settings come
 * from a def mod extension that is read on each access. Tick and Impact both lead into Explode.
 * Explode plays the explosion effect, runs a vanilla explosion when the radius is above zero,
 * optionally warns nearby pawns, and spawns and launches fragments. Each fragment scans the cells
 * on its path from the bullet's cell toward a random cell and may stop at the first thing that
 * passes a size-based chance roll.
 */
using RimWorld;
using Verse;
using Verse.Sound;

using System.Linq;
using System;

namespace KurinDeluxeEdition.KurinArmory.FragmentProjectile
{
    public class Bullet_KurinFragmentProjectile : Bullet
    {
        /// <summary>
        /// Read from the def on every access with no null check, so the projectile def must carry
        /// this extension for Tick and Explode to work.
        /// </summary>
        private DefModExtension_KurinFragmentProjectile kurinFragmentProjectileModExtension => def.GetModExtension<DefModExtension_KurinFragmentProjectile>();

        /// <summary>
        /// Smoke during the flight to simulate black smoke from a fast moving projectiles.
        /// </summary>
        public override void Tick()
        {
            base.Tick();
            // TicksGame % 3 emits smoke on one game tick in three (ticks 300, 303, 306 and so on)
            // at the bullet's cell center, with a random size from 0.25 to 1.5.
            if (kurinFragmentProjectileModExtension.emitSmoke && Find.TickManager.TicksGame % 3 == 0)
            {
                FleckMaker.ThrowSmoke(base.Position.ToVector3Shifted(), base.Map, Rand.Range(0.25f, 1.5f));
            }

            // A value of zero or less turns early detonation off.
            if (kurinFragmentProjectileModExtension.preImpactDetonate > 0)
            {
                // ticksToImpact counts down, so with preImpactDetonate 10 the bullet explodes when
                // 10 ticks of flight remain. The equality test fires on that one tick only. A
                // flight that starts with fewer ticks than the value never reaches it and just
                // impacts normally.
                if (ticksToImpact == kurinFragmentProjectileModExtension.preImpactDetonate)
                {
                    Explode(); // Trigger explosion before reach max tick.
                    if (!Destroyed)
                    {
                        Destroy(DestroyMode.Vanish);  // Detroy the bullet anyway, not destroying the bullet make the projectile stuck on the ground.
                    }
                }
            }
        }

        /// <summary>
        /// Redefine Impact to enable explosion effect.
        /// </summary>
        protected override void Impact(Thing hitThing, bool blockedByShield)
        {
            // A shield-blocked hit skips the explosion and the fragments entirely and only runs
            // the base impact.
            if (!blockedByShield)
            {
                this.Explode();
                landed = true;
            }
            base.Impact(hitThing, blockedByShield);
        }


        /// <summary>
        /// Redefine explode to spawn fragment projectiles and NotifyNearbyPawnsOfDangerousExplosive.
        /// </summary>
        protected virtual void Explode()
        {
            Map map = Map;
            if (this.def.projectile.explosionEffect != null)
            {
                Effecter effecter = this.def.projectile.explosionEffect.Spawn();
                // A nonzero lifetime hands the effecter to the map's maintainer at this cell for
                // that many ticks. Zero triggers it once here and cleans it up at once.
                if (this.def.projectile.explosionEffectLifetimeTicks != 0)
                {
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
            int damageAmount = base.DamageAmount;
            float armorPenetration = base.ArmorPenetration;
            SoundDef soundExplode = this.def.projectile.soundExplode;
            ThingDef equipmentDef = this.equipmentDef;
            ThingDef def = this.def;
            Thing intendedTarget = this.intendedTarget.Thing;
            // Falls back to the projectile's filth def when no post-explosion spawn def is set.
            ThingDef postExplosionSpawnThingDef = this.def.projectile.postExplosionSpawnThingDef ?? this.def.projectile.filth;
            ThingDef postExplosionSpawnThingDefWater = this.def.projectile.postExplosionSpawnThingDefWater;
            float postExplosionSpawnChance = this.def.projectile.postExplosionSpawnChance;
            int postExplosionSpawnThingCount = this.def.projectile.postExplosionSpawnThingCount;
            GasType? postExplosionGasType = this.def.projectile.postExplosionGasType;
            ThingDef preExplosionSpawnThingDef = this.def.projectile.preExplosionSpawnThingDef;
            float preExplosionSpawnChance = this.def.projectile.preExplosionSpawnChance;
            int preExplosionSpawnThingCount = this.def.projectile.preExplosionSpawnThingCount;
            // A radius of zero or less skips the vanilla explosion, so a def can still warn pawns
            // and throw fragments without area damage.
            if (this.def.projectile.explosionRadius > 0f)
            {
                bool applyDamageToExplosionCellsNeighbors = this.def.projectile.applyDamageToExplosionCellsNeighbors;
                ThingDef preExplosionSpawnThingDef2 = preExplosionSpawnThingDef;
                float preExplosionSpawnChance2 = preExplosionSpawnChance;
                int preExplosionSpawnThingCount2 = preExplosionSpawnThingCount;
                float explosionChanceToStartFire = this.def.projectile.explosionChanceToStartFire;
                bool explosionDamageFalloff = this.def.projectile.explosionDamageFalloff;
                // The flight heading from origin to destination is passed as the explosion
                // direction.
                float? direction = new float?(origin.AngleToFlat(destination));
                 FloatRange? affectedAngle = default(FloatRange?);
                float damageFalloffFromExplosionPropagationSpeed = this.def.projectile.damageDef.expolosionPropagationSpeed;
                float screenShakeFactor = this.def.projectile.screenShakeFactor;
                GenExplosion.DoExplosion(position, map, explosionRadius, damageDef, launcher, damageAmount, armorPenetration, soundExplode, equipmentDef, def, intendedTarget, postExplosionSpawnThingDef, postExplosionSpawnChance, postExplosionSpawnThingCount, postExplosionGasType, applyDamageToExplosionCellsNeighbors, preExplosionSpawnThingDef2, preExplosionSpawnChance2, preExplosionSpawnThingCount2, explosionChanceToStartFire, explosionDamageFalloff, direction, null, affectedAngle, def.projectile.doExplosionVFX, damageFalloffFromExplosionPropagationSpeed, 0f, true, postExplosionSpawnThingDefWater, screenShakeFactor);
            }

            if (kurinFragmentProjectileModExtension.notifyNearbyPawns)
            {
                // Warns pawns using the projectile's damage def and the launcher's faction, after
                // any explosion has been placed.
                GenExplosion.NotifyNearbyPawnsOfDangerousExplosive(this, def.projectile.damageDef, launcher.Faction);
            }

            if (kurinFragmentProjectileModExtension.fragmentThingDef != null)
            {
                // Candidate cells are every cell within fragmentSpreadRadius of the destination,
                // center included. Each fragment is spawned at the bullet's current cell, so after
                // an early detonation the spawn cell and the target area differ.
                var cellList = GenRadial.RadialCellsAround(destination.ToIntVec3(), kurinFragmentProjectileModExtension.fragmentSpreadRadius, true);
                int amountToSpawn = kurinFragmentProjectileModExtension.fragmentAmount;
                if (amountToSpawn == 0)
                {
                    // Zero means the count comes from the spread area. Radius 3 gives π·9 ≈ 28.27,
                    // which is truncated to 28 fragments; radius 0 gives 0.
                    amountToSpawn = (int)(1.0 * (Math.PI * Math.Pow(kurinFragmentProjectileModExtension.fragmentSpreadRadius, 2)));
                }

                for (int i = 0; i < amountToSpawn; i++)
                {
                    // Cells are drawn with replacement, so several fragments can aim at the same
                    // cell.
                    IntVec3 randomCell = cellList.RandomElement();
                    // An out-of-bounds pick is skipped without a retry, so fewer than
                    // amountToSpawn fragments may launch near a map edge.
                    if (randomCell.InBounds(Map))
                    {
                        Projectile proj = (Projectile)GenSpawn.Spawn(kurinFragmentProjectileModExtension.fragmentThingDef, Position, Map);
                        // Lists the cells the fragment passes. ShootLine points are used for a
                        // target less than one cell away, and line-of-sight points otherwise.
                        var targetVec = ((randomCell - Position).LengthHorizontal < 1 ? new ShootLine(Position, randomCell).Points() : GenSight.PointsOnLineOfSight(Position, randomCell)).ToList();

                        bool shouldCollideWithPawns = true;
                        // The default target is the picked cell itself. It is replaced by the
                        // first thing that wins the roll below.
                        LocalTargetInfo hitThing = new LocalTargetInfo(randomCell);
                        // Fragment defs with no hit flags skip the scan and always fly at the
                        // cell.
                        if (proj.HitFlags != ProjectileHitFlags.None)
                        {
                            // shouldCollideWithPawns turns false on the first hit, which ends both
                            // loops. At most one thing is chosen: the first along the path in scan
                            // order.
                            for (int j = 0; j < targetVec.Count() && shouldCollideWithPawns; ++j)
                            {
                                var cellThingList = GridsUtility.GetThingList(targetVec.ElementAt(j), Map);
                                for (int k = 0; k < cellThingList.Count && shouldCollideWithPawns; ++k)
                                {
                                    float distance = (targetVec.ElementAt(j) - Position).LengthHorizontal;
                                    Pawn pawn = cellThingList[k] as Pawn;
                                    // Non-pawns are hit with chance fillPercent × footprint: a 1×1
                                    // thing of fill 1.0 gives 1.0, and a 2×1 thing of fill 0.4
                                    // gives 0.8. Pawns use body size, cut to a fifth when not
                                    // standing and more than 4.5 cells away, so a lying pawn of
                                    // size 1 at 6 cells gives 0.2.
                                    if (Rand.Chance(pawn == null ? cellThingList[k].def.fillPercent * cellThingList[k].def.size.x * cellThingList[k].def.size.z : pawn.BodySize * (((pawn.GetPosture() != PawnPosture.Standing && distance > 4.5f) ? 0.2f : 1f))))
                                    {
                                        hitThing = cellThingList[k];
                                        shouldCollideWithPawns = false;
                                    }
                                }
                            }
                        }

                        // Launched toward the chosen thing or cell, credited to the bullet's
                        // launcher and keeping the bullet's intended target and equipment.
                        proj.Launch(this.launcher, hitThing, this.intendedTarget, proj.HitFlags, false, this.equipmentDef.GetConcreteExample());
                    }
                }
            }
        }
    }
}
