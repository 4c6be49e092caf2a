/*
 * Bullet whose impact spawns a visual arc and then applies extra effects by target before the
 * normal bullet impact. A miss plays the landed effecter and stops early. A pawn wearing shield
 * apparel takes EMP and heavy shield wear and leaves through its own base impact. Otherwise,
 * unblocked hits on powered or stunnable buildings cause EMP and flame blasts and drain batteries.
 * Pawns lose fractions of energy-like needs found by defName and get one hit effecter chosen by
 * race. Exceptions in this block are logged.
 */
using System;
using RimWorld;
using Verse;
using UnityEngine;
using Verse.Sound;
using System.Collections.Generic;
using HarmonyLib;


namespace KurinDeluxeEdition.KurinArmory.TeslaRifle
{
    public class Bullet_KurinTeslaArc : Bullet
	{
		//exensions
		private DefModExtension_Bullet_KurinTeslaArc kurinTeslaRifleBulletModExtension
		{
			get
			{
				return def.GetModExtension<DefModExtension_Bullet_KurinTeslaArc>();
			}
		}

		//override
		protected override void Impact(Thing hitThing, bool blockedByShield)
		{
			//start and end of arc
			Vector3 start = (this.destination - this.origin).normalized;
			start.y = 0f;
			Vector3 origin = this.origin + start;
			Vector3 dest = ((hitThing != null) ? (hitThing.TrueCenter() - (start.RotatedBy(Rand.Range(-22.5f, 22.5f)) * 0.8f)) : this.destination);
			// Both ends sit at the projectile def's altitude, so the arc draws on that layer.
			origin.y = (dest.y = this.def.Altitude);

			//spawn arc
			SpawnArc(origin, dest);

			//no hit or shield
			if (blockedByShield == false && hitThing == null)
            {
				TriggerEffect(this.def.projectile.landedEffecter, this.destination);
				base.Impact(hitThing, blockedByShield);
				return;
			}

			try
			{
				//emp on anything that has a powerGrid comp or is a power plant
				if (blockedByShield == false)
				{
					Building building = hitThing as Building;
					// Mineable buildings, such as natural rock, are skipped.
					if (building != null && !hitThing.def.mineable)
                    {
						//emp compPowerTransmitter buildings
						if (hitThing.def.HasComp(typeof(CompPowerTransmitter)) || hitThing.def.HasComp(typeof(CompPowerPlant)) || hitThing.def.HasComp(typeof(CompStunnable)))
						{
							IntVec3 pos = hitThing?.PositionHeld ?? this.destination.ToIntVec3();
							Map map = this.Map;
							Thing instigator = this.launcher;
							ThingDef weapon = this.equipmentDef;
							ThingDef projectile = this.def;
							DamageDef damageDef = DamageDefOf.EMP;
							int damageAmountBase = 20;
							float armorPenetration = 0f;
							SoundDef soundExplode = SoundDef.Named("Explosion_EMP");
							DamageDef flame = DamageDefOf.Flame;
							// Two radius-2.1 blasts hit the same cell, 20 base damage each, EMP
							// then Flame. pos prefers PositionHeld over the destination cell.
							GenExplosion.DoExplosion(pos, map, 2.1f, damageDef, instigator, damageAmountBase, armorPenetration, soundExplode, weapon, projectile, null, null, 0f, 0, null, true, null, 0f, 0, 0f, true);
							GenExplosion.DoExplosion(pos, map, 2.1f, flame, instigator, damageAmountBase, armorPenetration, soundExplode, weapon, projectile, null, null, 0f, 0, null, true, null, 0f, 0, 0f, true);
						}
						//empty reserve available CompPowerBattery
						CompPowerBattery compPowerBattery = building.TryGetComp<CompPowerBattery>();
						// compPowerBattery is non-null whenever the def has the comp. Drawing all
						// stored energy empties it, so 600 stored becomes 0.
						if (building.def.HasComp(typeof(CompPowerBattery)))
						{
							float storedEnergy = compPowerBattery.StoredEnergy;
							if (storedEnergy > 0f)
							{
								compPowerBattery.DrawPower(storedEnergy);
							}
						}
					}
				}

				//hitting energy shield
				Pawn pawn = hitThing as Pawn;
				// This check ignores blockedByShield. The first worn apparel with CompShield sets
				// the damage multiplier to 0, deals 10 EMP straight to the pawn, and deals
				// Deterioration equal to the apparel's max hit points at 999 penetration. The
				// method then returns and skips the need and effecter steps.
				if (pawn != null && pawn.apparel != null && pawn.apparel.WornApparel != null)
				{
					//check if pawn has shield in wornapparel
					foreach (Apparel apparel in pawn.apparel.WornApparel)
					{
						if (apparel != null && apparel.def.HasComp(typeof(CompShield)))
						{
							//reduce shield effectiveness by reducing damage 
							this.weaponDamageMultiplier *= 0f;

							//bypass shield with EMP
							pawn.TakeDamage(new DamageInfo(DamageDefOf.EMP, 10, 1f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null));

							//damage shield so it can break down
							if (apparel != null)
							{
								if (apparel.HitPoints > 0)
								{
									float maxHit = apparel.MaxHitPoints;
									apparel.TakeDamage(new DamageInfo(DamageDefOf.Deterioration, maxHit, 999f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null));
								}
							}

							//impact normal damage tho
							base.Impact(pawn, blockedByShield);
							return;
						}
					}
				}
				//reduce energy
				string energyNeedName = "ChJEnergy";
				if (blockedByShield == false)
                {
					Pawn pawnTarget = hitThing as Pawn;
					if (pawnTarget != null)
					{
						if (pawnTarget.needs != null)
						{
							Need needEntry = this.TryGetNeed(pawnTarget, energyNeedName);
							if (needEntry != null)
							{
								needEntry.CurLevelPercentage -= 0.2f;
							}
						}
					}
				}

				//reduce energy (alt)
				string altEnergyNeedName = "Asimov_EnergyNeed";
				if (blockedByShield == false)
				{
					Pawn pawnTarget = hitThing as Pawn;
					if (pawnTarget != null)
					{
						if (pawnTarget.needs != null)
						{
							Need needEntry = this.TryGetNeed(pawnTarget, altEnergyNeedName);
							if (needEntry != null)
							{
								needEntry.CurLevelPercentage -= 0.2f;
							}
						}
					}
				}

				//reduce reactor power
				string reactor = "VREA_ReactorPower";
				if (blockedByShield == false)
				{
					Pawn pawnTarget = hitThing as Pawn;
					if (pawnTarget != null)
					{
						if (pawnTarget.needs != null)
						{
							Need needEntry = this.TryGetNeed(pawnTarget, reactor);
							if (needEntry != null)
							{
								needEntry.CurLevelPercentage -= 0.02f;
							}
						}
					}
				}

				//mechs
				bool hitEffectDone = false;
				if (blockedByShield == false)
				{
					Pawn pawnTarget = hitThing as Pawn;
					if (pawnTarget != null)
					{
						if (pawnTarget.RaceProps.IsMechanoid || pawnTarget.RaceProps.FleshType.defName == "Mechanoid" || pawnTarget.RaceProps.corpseDef.IsWithinCategory(ThingCategoryDefOf.CorpsesMechanoid))
						{
							hitEffectDone = true;
							TriggerEffect(KurinDefOf.Damage_HitMechanoid, this.ExactPosition);
							if (pawnTarget.needs != null)
							{
								// Hit Mechanoids and they lose charge
								Need_MechEnergy need_MechEnergy = pawnTarget.needs.TryGetNeed<Need_MechEnergy>();
								if (need_MechEnergy != null)
								{
									need_MechEnergy.CurLevelPercentage -= 0.2f;
								}
								// support vanilla mechanoid expanded
								string VFE = "VFE_Mechanoids_Power";
								// A pawn with both the typed mech energy need and this defName
								// need loses 20% of each.
								Need needEntry = this.TryGetNeed(pawnTarget, VFE);
								if (needEntry != null)
								{
									needEntry.CurLevelPercentage -= 0.2f;
								}
							}
						}
					}
				}

				//bugs
				if (blockedByShield == false && !hitEffectDone)
				{
					Pawn pawnTarget = hitThing as Pawn;
					if (pawnTarget != null)
					{
						if (pawnTarget.RaceProps.FleshType.defName == "Insectoid")
						{
							hitEffectDone = true;
							TriggerEffect(KurinDefOf.Damage_HitInsect, this.ExactPosition);
						}
					}
				}
				//flesh
				if (blockedByShield == false && !hitEffectDone)
				{
					Pawn pawnTarget = hitThing as Pawn;
					if (pawnTarget != null)
					{
						if (pawnTarget.RaceProps.FleshType.defName == "Normal")
						{
							TriggerEffect(KurinDefOf.Damage_HitFlesh, this.ExactPosition);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// Only the message is logged; execution falls through, so base.Impact below still
				// runs.
				Log.Error("Something went wrong during executing tesla arc. Exception message: " + ex.Message);
			}

			base.Impact(hitThing, blockedByShield);
		}

		//methoding
		public void SpawnArc(Vector3 a, Vector3 b)
		{
			// Nothing spawns when shotThingDef is unset or makes something other than a
			// KurinTeslaArc. The arc draws from its stored vectors, not its spawn cell, and
			// barrelLength becomes its offset.
			if (kurinTeslaRifleBulletModExtension.shotThingDef != null)
			{
				KurinTeslaArc kurinTeslaArc = ThingMaker.MakeThing(kurinTeslaRifleBulletModExtension.shotThingDef) as KurinTeslaArc;
				if (kurinTeslaArc != null)
				{
					kurinTeslaArc.SetupArc(this.launcher, a, b, kurinTeslaRifleBulletModExtension.barrelLength);
					GenSpawn.Spawn(kurinTeslaArc, this.origin.ToIntVec3(), this.Map, WipeMode.Vanish);
				}
			}
		}

		public void TriggerEffect(EffecterDef effect, Vector3 position) => TriggerEffect(effect, position.ToIntVec3());

		public void TriggerEffect(EffecterDef effect, IntVec3 dest)
		{
			// Null effecters are ignored. Each call spawns an effecter, triggers it once and
			// cleans it up at once.
			if (effect != null)
			{
				TargetInfo target = new TargetInfo(dest, this.Map, false);
				Effecter effecter = effect.Spawn();
				effecter.Trigger(target, target, -1);
				effecter.Cleanup();
			}
		}

		/// <summary>
		/// Linear scan that returns the first need whose def has this defName, or null. pawn.needs
		/// must be non-null, and every caller here checks that first.
		/// </summary>
		public Need TryGetNeed(Pawn pawn, string defName)
		{
			List<Need> allNeeds = pawn.needs.AllNeeds;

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
