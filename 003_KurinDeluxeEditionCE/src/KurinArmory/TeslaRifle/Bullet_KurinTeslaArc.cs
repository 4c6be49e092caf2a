/*
 * Resolves a tesla rifle shot. On impact it spawns a visual arc between the hit cell and the
 * launcher, then applies electrical effects that depend on what was hit, and finally calls
 * BulletCE's own Impact. Powered or stunnable buildings get EMP and flame blasts, and batteries
 * are emptied. Pawns lose any energy-type needs found by def name, and mechanoids, insects and
 * flesh pawns each trigger their own hit effect. Errors in this handling are logged and do not
 * stop the base impact.
 */
using CombatExtended;
using KurinDeluxeEdition;
using KurinDeluxeEdition.KurinArmory.TeslaRifle;
using RimWorld;
using System;
using UnityEngine;
using Verse;

namespace KurinDeluxeEditionCE.KurinArmory.TeslaRifle
{
	public class Bullet_KurinTeslaArc : BulletCE
	{
		protected Vector3 origin2 => launcher.PositionHeld.ToVector3Shifted();
		protected Vector3 destination => PositionHeld.ToVector3Shifted();
		private DefModExtension_Bullet_KurinTeslaArc kurinTeslaRifleBulletModExtension => def.GetModExtension<DefModExtension_Bullet_KurinTeslaArc>();

		public override void Impact(Thing hitThing)
		{
			// The arc runs from the hit cell's centre to the launcher's cell centre and is spawned
			// before anything else.
			this.SpawnArc(destination, origin2);

			if (hitThing == null)
			{
				// A miss only shows the def's landed effecter at the impact cell and skips every
				// extra effect.
				this.TriggerEffect(def.projectile.landedEffecter, destination);
			}
			else
			{
				try
				{
					if (hitThing is Building building)
                    {
                        if (!building.def.mineable)
                        {
                            // disable stuff for edifice that has power
                            if (building.def.HasComp(typeof(CompPowerTransmitter)) || building.def.HasComp(typeof(CompPowerPlant)) || building.def.HasComp(typeof(CompStunnable)))
                            {

                                // hitThing is not null in this branch, so pos is the building's
                                // cell. The fallback would build a cell from Destination's x and y
                                // as map x and z.
                                IntVec3 pos = hitThing?.PositionHeld ?? new IntVec3((int)Destination.x, 0, (int)Destination.y);

                                var map = this.Map;
                                var instigator = this.launcher;
                                var weaponDef = this.equipmentDef;
                                var projectile = this.def;

                                // Two blasts of radius 2.1 and 20 damage, EMP then flame, both
                                // with the EMP sound. A building with several of these comps still
                                // gets just this one pair.
                                GenExplosion.DoExplosion(pos, map, 2.1f, DamageDefOf.EMP, instigator, 20, 0f, SoundDef.Named("Explosion_EMP"), weaponDef, projectile);
                                GenExplosion.DoExplosion(pos, map, 2.1f, DamageDefOf.Flame, instigator, 20, 0f, SoundDef.Named("Explosion_EMP"), weaponDef, projectile);
                            }
                            if (building.def.HasComp(typeof(CompPowerBattery)))
                            {
                                CompPowerBattery compPowerBattery = building.TryGetComp<CompPowerBattery>();
                                float energyToTransfer = compPowerBattery.StoredEnergy;
                                if (energyToTransfer > 0f)
                                {
                                    // The whole stored charge is drawn in one call; an empty
                                    // battery is left alone.
                                    compPowerBattery.DrawPower(energyToTransfer);
                                }
                            }
                        }
                    }

					// A pawn wearing any shield apparel takes an EMP stun and that apparel is
					// damaged by its full max hit points, then base.Impact runs and the method
					// returns early, skipping the energy drains.
					if (hitThing is Pawn pawn && pawn.apparel != null && pawn.apparel.WornApparel != null)
					{
						foreach (Apparel apparel in pawn.apparel.WornApparel)
						{
							// Only the first apparel with a shield comp is handled, because the
							// method returns inside the loop.
							if (apparel != null && apparel.def.HasComp(typeof(CompShield)))
							{
                                // stun for a bit -
								pawn.TakeDamage(new DamageInfo(DamageDefOf.EMP, 10f));
								// add -raw deterioration to simulate shield discharging
								if (apparel != null && apparel.HitPoints > 0)
								{
									float advanceAmount = apparel.MaxHitPoints;
									apparel.TakeDamage(new DamageInfo(DamageDefOf.Deterioration, advanceAmount, 999f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null));
								}
								base.Impact(hitThing);
								// Returning here stops the base.Impact at the end from running a
								// second time.
								return;
							}
						}
					}




					#region Energy need check

					string chjEnergyDefName = "ChJEnergy";
					// optional need check
					if (hitThing is Pawn chjPawn && chjPawn.needs != null && TryGetNeed(chjPawn, chjEnergyDefName) != null)
					{
						TryGetNeed(chjPawn, chjEnergyDefName).CurLevelPercentage -= 0.2f;
					}
					#endregion


					#region CE Asimov need

					// optional need check - Asimov-CoreAndAbilitySystem-CE
					string asimovEnergyDefName = "Asimov_EnergyNeed";
					if (hitThing is Pawn asimovPawn && asimovPawn.needs != null && TryGetNeed(asimovPawn, asimovEnergyDefName) != null)
					{
						TryGetNeed(asimovPawn, asimovEnergyDefName).CurLevelPercentage -= 0.2f;
					}

					#endregion


					#region VREA
					// optional need check - VREA
					string vreaReactorDefName = "VREA_ReactorPower";
					if (hitThing is Pawn vreaPawn && vreaPawn.needs != null && TryGetNeed(vreaPawn, vreaReactorDefName) != null)
					{
						// This need loses 0.02 of full, a tenth of the other drains, for example
						// from 0.5 to 0.48.
						TryGetNeed(vreaPawn, vreaReactorDefName).CurLevelPercentage -= 0.02f;
					}
					#endregion

					
					#region Mechanoid Damage
					if (hitThing is Pawn hitPawn)
					{
						// A pawn counts as mechanoid by race flag, by flesh type name or by its
						// corpse def's category. Because the checks are chained, a pawn that
						// counts as mechanoid never also gets the insect or flesh effect.
						if (hitPawn.RaceProps.IsMechanoid || hitPawn.RaceProps.FleshType.defName == "Mechanoid" || hitPawn.RaceProps.corpseDef.IsWithinCategory(ThingCategoryDefOf.CorpsesMechanoid))
						{
							// ExactPosition is truncated to a cell by the Vector3 overload of
							// TriggerEffect.
							this.TriggerEffect(KurinDefOf.Damage_HitMechanoid, this.ExactPosition);
							if (hitPawn.needs != null)
							{
								Need_MechEnergy mechEnergy = hitPawn.needs.TryGetNeed<Need_MechEnergy>();
								if (mechEnergy != null)
								{
									mechEnergy.CurLevelPercentage -= 0.2f;
								}

								// optional need check - VFE Mechanoids
								string vfePowerDefName = "VFE_Mechanoids_Power";
								if (TryGetNeed(hitPawn, vfePowerDefName) != null)
								{
									TryGetNeed(hitPawn, vfePowerDefName).CurLevelPercentage -= 0.2f;
								}
							}
						}
						else if (hitPawn.RaceProps.FleshType.defName == "Insectoid")
						{
							this.TriggerEffect(KurinDefOf.Damage_HitInsect, this.ExactPosition);
						}
						else if (hitPawn.RaceProps.FleshType.defName == "Normal")
						{
							this.TriggerEffect(KurinDefOf.Damage_HitFlesh, this.ExactPosition);
						}
					}
					#endregion



					} 
				catch(Exception ex)
				{
					// Only the message is logged. Control then falls through to base.Impact, so
					// the hit still resolves.
					Log.Error("Something went wrong during executing tesla arc. Exception message: " + ex.Message);
                }
			}

			base.Impact(hitThing);
		}


		public void SpawnArc(Vector3 a, Vector3 b)
		{
			if (kurinTeslaRifleBulletModExtension.shotThingDef != null)
			{
				var arc = ThingMaker.MakeThing(kurinTeslaRifleBulletModExtension.shotThingDef) as KurinTeslaArc;
				if (arc != null)
				{
					// The arc thing is spawned in the shot's origin cell, and its two endpoints go
					// to SetupArc separately.
					Vector3 arcPosition = new Vector3(origin.x, 0f, origin.y);

					arc.SetupArc(launcher, a, b, kurinTeslaRifleBulletModExtension.barrelLength);
					GenSpawn.Spawn(arc, arcPosition.ToIntVec3(), Map);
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
				var target = new TargetInfo(dest, Map);
				var effector = effect.Spawn();
				effector.Trigger(target, target);
				effector.Cleanup();
			}
		}

		public Need TryGetNeed(Pawn pawn, string defName)
		{
			var allNeeds = pawn.needs.AllNeeds;
			// Scans the pawn's needs in order and returns the first whose defName matches, or
			// null. Callers check pawn.needs for null before calling.
			for (int i = 0; i < allNeeds.Count; i++)
			{
				if (allNeeds[i].def.defName == defName)
				{
					return allNeeds[i];
				}
			}

			return null;
		}
	}
}
