/*
 * Flies a glower projectile along an eased, arcing path and turns its impact into a spawned glower
 * and optional vanilla and Combat Extended explosions. ExactPosition moves it along the flat line
 * from origin to Destination with an ease-out curve. DrawAt lifts the drawn sprite by an arc
 * height and by the glower offset, and both of those follow the linear share of flight time used.
 * Tick adds smoke on the way. Impact spawns the glower and runs the explosions at the hit cell,
 * then calls ProjectileCE's own Impact.
 */
using Verse;
using System;
using System.Collections.Generic;
using CombatExtended;
using UnityEngine;
using RimWorld;
using CombatExtended.Utilities;
using KurinDeluxeEdition.KurinArmory.Glower;

namespace KurinDeluxeEditionCE.KurinArmory.Glower
{
	public class Projectile_KurinGlower : ProjectileCE
	{
		/// <summary>
		/// Linear share of flight time used, from 0 at launch to 1 at impact. With 60 starting
		/// ticks and 15 left it is 0.75.
		/// </summary>
		protected float DistanceCoveredFraction => Mathf.Clamp01(1f - ticksToImpact / (float)startingTicksToImpact);
		/// <summary>
		/// origin and Destination are 2D map points, so their second component becomes the 3D z
		/// here, at height 0.
		/// </summary>
		protected Vector3 origin2 => new Vector3(origin.x, 0f, origin.y);
		protected Vector3 destination => new Vector3(Destination.x, 0f, Destination.y);
		/// <summary>
		/// Eased form of the same share. At 0.75 of the flight time it gives 1 - 0.25³ ≈ 0.984, so
		/// the projectile is already about 98% of the way across.
		/// </summary>
		public float GlowerDistanceCovered => EaseOutCubic(Mathf.Clamp01(1f - ticksToImpact / (float)startingTicksToImpact));
		/// <summary>
		/// InverseParabola takes the linear share while the ground position is eased. The top of
		/// the arc is therefore drawn when the projectile is already 87.5% across, because
		/// EaseOutCubic(0.5) is 0.875.
		/// </summary>
		public float GlowerArcHeight => GlowerArcHeightFactor * GenMath.InverseParabola(DistanceCoveredFraction);
		/// <summary>
		/// Grows linearly from 0 to the extension's glowerOffset.z; without the extension it stays
		/// 0.
		/// </summary>
		protected float GlowerHeightAdjustment => (kurinGlowerProjectileModExtension?.glowerOffset.z ?? 0f) * DistanceCoveredFraction;
		private DefModExtension_Projectile_KurinGlower kurinGlowerProjectileModExtension => def.GetModExtension<DefModExtension_Projectile_KurinGlower>();

		public float GlowerArcHeightFactor
		{
			get
			{
				float arcHeightFactor = def.projectile.arcHeightFactor;
				float horizontalDistanceSquared = (destination - origin2).MagnitudeHorizontalSquared();
				// Caps the arc height at a fifth of the horizontal distance, comparing squares so
				// the root is taken only when capping. Example: arcHeightFactor 5 over 10 cells
				// gives 25 > 4, so the height becomes 2.
				if (arcHeightFactor * arcHeightFactor > horizontalDistanceSquared * 0.2f * 0.2f)
				{
					arcHeightFactor = Mathf.Sqrt(horizontalDistanceSquared) * 0.2f;
				}
				return arcHeightFactor;
			}
		}
		public override Vector3 ExactPosition
		{
			get
			{
				Vector3 b = (destination - origin2).Yto0() * GlowerDistanceCovered;
				// The y value comes only from the def's altitude; the arc and offset are added in
				// DrawAt.
				return origin2.Yto0() + b + Vector3.up * def.Altitude;
			}
		}
		public override void Tick()
		{
			// produce smoke
			base.Tick();
			// emitSmoke is read without a null check, so a def ticking here must carry the glower
			// extension.
			if (kurinGlowerProjectileModExtension.emitSmoke)
			{
				// Smoke comes every third game tick, raised by the glower height adjustment, with
				// a random size from 0.25 to 1.5.
				if (Find.TickManager.TicksGame % 3 == 0)
				{
					Vector3 drawPos = DrawPos;
					Vector3 particlePosOffset = new Vector3(0f, 0f, GlowerHeightAdjustment);
					FleckMaker.ThrowSmoke(drawPos + particlePosOffset, Map, Rand.Range(0.25f, 1.5f));
				}
			}
		}

		public override void Impact(Thing hitThing)
		{
			// This local hides the destination property. From here on, destination.y, used for the
			// explosion height and both under-3 checks, belongs to the hit cell's centre and not
			// to the flattened Destination.
			var destination = PositionHeld.ToVector3Shifted();
			this.SpawnGlower(destination);

			var map = Map;

			// explode vanilla
			if (def.projectile.explosionEffect != null)
			{
				Effecter effecter = def.projectile.explosionEffect.Spawn();
				// A nonzero lifetime keeps the effecter alive through the map's maintainer for
				// that many ticks; otherwise it fires once and is cleaned up.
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
			if (compExplosiveCE != null || (def.projectile.explosionRadius > 0f && def.projectile.damageDef != null))
			{
				// This is the danger radius plus 3; the 3 is removed again when danger is reported.
				float suppressionRadius = 3f + (def.projectile.applyDamageToExplosionCellsNeighbors ? 1.5f : 0f);

				// Ignore direct hits
				if (hitThing is Pawn pawn && pawn.Dead)
				{
					// The corpse of a pawn killed by the direct hit is kept out of the blast.
					ignoredThings.Add(pawn.Corpse);
				}

				List<Pawn> suppressedPawns = new List<Pawn>();
				float damageDealt = 0f;
				// Direction from the firing origin to the current position, shared by both
				// explosion kinds.
				float? angle = origin.AngleTo(Vec2Position());
				if (def.projectile.explosionRadius > 0f)
				{
					GenExplosionCE.DoExplosion(
					position: PositionHeld.ToVector3Shifted().ToIntVec3(),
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
					// Kept for danger weighting; a comp explosion overwrites it with the comp's
					// base damage.
					damageDealt = DamageAmount;

					// Only bursts whose height is under 3 widen the radius and suppress pawns.
					if (destination.y < 3f)
					{
						suppressionRadius += def.projectile.explosionRadius;

						// Suppress nearby enemy pawns
						if (projectilePropertiesCE.suppressionFactor > 0)
						{
							suppressedPawns.AddRange(Position.PawnsInRange(map, suppressionRadius));
						}
					}
				}
				if (compExplosiveCE != null)
				{
					damageDealt = (compExplosiveCE.props as CompProperties_ExplosiveCE).damageAmountBase;
					compExplosiveCE.Explode(this, PositionHeld.ToVector3Shifted(), map, 1.0f, angle, ignoredThings);

					if (destination.y < 3f)
					{
						suppressionRadius += (compExplosiveCE.props as CompProperties_ExplosiveCE).explosiveRadius;

						// Suppress nearby enemy pawns
						if (projectilePropertiesCE.suppressionFactor > 0)
						{
							// The comp's suppression radius is 3 plus its own radius, not the
							// accumulated suppressionRadius.
							suppressedPawns.AddRange(Position.PawnsInRange(map, 3f + (compExplosiveCE.props as CompProperties_ExplosiveCE).explosiveRadius));
						}
					}
				}

				foreach (Pawn p in suppressedPawns)
				{
					ApplySuppression(p, 1.0f);
				}

				if (projectilePropertiesCE.dangerFactor > 0f)
				{
					// With a 2 cell radius and a ground burst, the sum is 5, so danger is reported
					// over 2 cells.
					DangerTracker.Notify_DangerRadiusAt(Position, suppressionRadius - 3f, damageDealt * projectilePropertiesCE.dangerFactor, true);
				}
			}

			// impact stuff
			base.Impact(hitThing);
		}

		public override void DrawAt(Vector3 drawLoc, bool flip = false)
		{
			// the da drawpos stuff
			float arcHeight = GlowerArcHeight;
			Vector3 pos = drawLoc;
			pos.z += arcHeight;
			pos.z += GlowerHeightAdjustment;
			Quaternion exactRotation = ExactRotation;

			// With useGraphicClass the def's Graphic draws at the raised point, turned by the
			// exact rotation's yaw. Otherwise a plain quad of drawSize with the single material is
			// drawn there.
			if (def.projectile.useGraphicClass)
			{
				Graphic.Draw(pos, Rotation, this, exactRotation.eulerAngles.y);
				return;
			}
			else
			{
				Graphics.DrawMesh(MeshPool.GridPlane(def.graphicData.drawSize), pos, exactRotation, def.DrawMatSingle, 0);
			}
		}

		public void SpawnGlower(Vector3 glowerPosition)
		{
			if (kurinGlowerProjectileModExtension.spawnThingDef != null)
			{
				var glower = ThingMaker.MakeThing(kurinGlowerProjectileModExtension.spawnThingDef) as KurinGlower;
				if (glower != null)
				{
					glower.SetupGlower(
						launcher, glowerPosition, kurinGlowerProjectileModExtension.glowerOffset);
					// Spawned in the projectile's own cell; glowerPosition reaches the glower only
					// through SetupGlower.
					GenSpawn.Spawn(glower, PositionHeld, Map);
				}
			}
		}

		public static float EaseOutCubic(float x)
		{
			// Cubic ease-out, fast at first and slow at the end: 0 gives 0, 0.5 gives 0.875 and 1
			// gives 1.
			return (float)(1 - Math.Pow(1 - (double)x, 3));
		}

		protected virtual void Explode()
		{
		}
	}
}
