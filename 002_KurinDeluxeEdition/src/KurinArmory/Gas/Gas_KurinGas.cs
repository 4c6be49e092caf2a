/*
 * Runs a gas that, on fixed game-tick intervals, shows fire or frost particles and applies the
 * effects set in the def's mod extension to the things in its cell. Tick calls TickGas every 100
 * game ticks for visuals and TickGasRare every 250 for effects, which leads to ApplyStuff.
 * ApplyStuff walks a copy of the cell's things. Pawns go through ApplyStuffToPawn, which first
 * checks CanBeAffectedToGas (flesh, race, trait and apparel filters), then adds or raises the
 * hediff, deals damage, and attaches or shrinks fire. Plants, fires and items are burned, shrunk
 * or deteriorated according to the flags.
 */
using Verse;
using RimWorld;
using System;
using System.Collections.Generic;
using UnityEngine;
using Verse.Sound;

namespace KurinDeluxeEdition.KurinArmory.Gas
{
    // Make gas that inflict hediff defined in GasModExtension (Gas_KurinGas) hediff into apparel and pawns in the gas cell
    public class Gas_KurinGas : Verse.Gas
    {
        private int gasTick = 0;
        /// <summary>
        /// Read from the def on each access with no null check, so the gas def must carry this
        /// extension.
        /// </summary>
        private DefModExtension_KurinGas kurinGasModExtension => def.GetModExtension<DefModExtension_KurinGas>();

        /// <summary>
        /// Set tick number each spawn
        /// </summary>
        /// <param name="map"></param>
        /// <param name="respawningAfterLoad"></param>
        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            // Reset on every spawn, including after a load, so the counter never carries over
            // between spawns.
            gasTick = 0;
        }

        /// <summary>
        /// Tick for every 100 ticks, and modestly rare tick for every 250 ticks.
        /// </summary>
        public override void Tick()
        {
            base.Tick();
            // Uses the global game tick rather than the gas's own age, so all such gases tick in
            // step. At tick 1000 both this branch and the rare branch run, TickGas first.
            if (Find.TickManager.TicksGame % 100 == 0)
            {
                TickGas();
            }
            if (Find.TickManager.TicksGame % 250 == 0)
            {
                TickGasRare();
            }
        }

        /// <summary>
        /// Repeated per 100 ticks
        /// </summary>
        public virtual void TickGas()
        {
            if (kurinGasModExtension.isIncendiary)
            {
                // Subtracting half a cell and adding random 0–1 offsets places each particle at a
                // random point inside the cell. Each of the three throws rolls its own point.
                FleckMaker.ThrowSmoke(base.Position.ToVector3Shifted() - new Vector3(0.5f, 0, 0.5f) + new Vector3(Rand.Value, 0, Rand.Value), Map, Rand.Range(0.25f, 1.5f));
                KurinGas_Utility.ThrowFireGlow(base.Position.ToVector3Shifted() - new Vector3(0.5f, 0, 0.5f) + new Vector3(Rand.Value, 0, Rand.Value), Map, Rand.Range(0.25f, 1.5f));
                FleckMaker.ThrowMicroSparks(base.Position.ToVector3Shifted() - new Vector3(0.5f, 0, 0.5f) + new Vector3(Rand.Value, 0, Rand.Value), Map);
            }

            if (kurinGasModExtension.isCryo)
            {
                KurinGas_Utility.ThrowFrostGlow(base.Position.ToVector3Shifted() - new Vector3(0.5f, 0, 0.5f) + new Vector3(Rand.Value, 0, Rand.Value), Map, Rand.Range(0.25f, 1.5f));
            }
        }

        /// <summary>
        /// Repeated per 250 ticks
        /// </summary>
        public virtual void TickGasRare()
        {
            // The counter is at least 1 after the increment, so ApplyStuff runs on every rare
            // tick, once per 250 game ticks.
            gasTick += 1;
            if (gasTick >= 1)
            {
                ApplyStuff();
                gasTick = 0;
            }
        }

        /// <summary>
        /// Apply Hediff to the pawn in the gas cell.
        /// Also set fire if plant are incendiary.
        /// </summary> 
        public void ApplyStuff()
        {
            // With no hediff def, every effect is skipped, including fire, cryo and dissolve
            // effects on things and terrain.
            if (kurinGasModExtension.applyHediffDef == null || base.Destroyed)
            {
                return;
            }
            TerrainDef terrain = GridsUtility.GetTerrain(base.Position, Map);
            // Copied because destroying fires or damaging things below can change the cell's live
            // thing list during the loop.
            List<Thing> thingList2 = new List<Thing>(GridsUtility.GetThingList(base.Position, Map));
            if (thingList2.Count == 0 || thingList2 == null)
            {
                return;
            }
            for (int i = 0; i < thingList2.Count; i++)
            {
                
                // Affect Pawn
                Pawn pawn = thingList2[i] as Pawn;
                if (pawn != null && pawn.Spawned && !pawn.Dead)
                {
                    ApplyStuffToPawn(pawn, kurinGasModExtension.applyHediffDef, kurinGasModExtension.hediffSeverity);
                }

                // Affect Plant
                Plant plant = thingList2[i] as Plant;
                if (plant != null && !plant.Destroyed)
                {
                    if (kurinGasModExtension.isIncendiary)
                    {
                        // A fire is attempted on the plant's cell with a random size from 0.1 to
                        // 0.925.
                        FireUtility.TryStartFireIn(plant.PositionHeld, Map, Rand.Range(0.1f, 0.925f), this);
                    }

                    // Plants take Deterioration damage equal to applyDamageAmount, with 999 armor
                    // penetration and no instigator, only while they still have hit points.
                    if (kurinGasModExtension.isDissolvant && thingList2[i].HitPoints > 0)
                    {
                        if (kurinGasModExtension.applyDamageAmount > 0)
                        {
                            float damageToDeal = kurinGasModExtension.applyDamageAmount;
                            thingList2[i].TakeDamage(new DamageInfo(DamageDefOf.Deterioration, damageToDeal, 999f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null));
                        }
                    }
                }

                // Affect fire if cryo.
                if (kurinGasModExtension.isCryo)
                {
                    Fire fire = thingList2[i] as Fire;
                    if (fire != null && !fire.Destroyed)
                    {
                        // Each pass shrinks a fire by about 0.2. A fire of 0.25 drops to about
                        // 0.05, which is below 0.1, so it is destroyed.
                        fire.fireSize -= 0.19999999f;
                        if (fire.fireSize < 0.1f)
                        {
                            fire.Destroy();
                        }
                    }
                }

                // Affect Thing if dissolvant.
                if (kurinGasModExtension.isDissolvant && thingList2[i].def.category == ThingCategory.Item && thingList2[i].def.useHitPoints && thingList2[i].HitPoints > 0)
                {
                    // Only item-category things that use hit points are deteriorated here; the
                    // amount and penetration match the plant case.
                    if (kurinGasModExtension.applyDamageAmount > 0)
                    {
                        float damageToDeal = kurinGasModExtension.applyDamageAmount;
                        thingList2[i].TakeDamage(new DamageInfo(DamageDefOf.Deterioration, damageToDeal, 999f, -1f, null, null, null, DamageInfo.SourceCategory.ThingOrUnknown, null));
                    }
                }
            }

            // Set fire on terrain if incendiary and flammable.
            if (kurinGasModExtension.isIncendiary && FireUtility.Flammable(terrain))
            {
                // Terrain fire uses PositionHeld and runs once per pass, after the things loop.
                FireUtility.TryStartFireIn(PositionHeld, Map, Rand.Range(0.1f, 0.925f), this);
            }
        }

        /// <summary>
        /// Apply Hediff of defined value and severity.
        /// </summary>
        public void ApplyStuffToPawn(Pawn pawn, HediffDef hediffToAdd, float severityToAdd)
        {
            // Gate
            if (!CanBeAffectedToGas(pawn))
            {
                return;
            }

            // A zero or negative severity stops here, so no damage, fire or cryo effect reaches
            // the pawn either.
            if (severityToAdd <= 0)
            {
                return;
            }
            
            float gasResistanceFactor = pawn.GetStatValue(StatDefOf.ToxicEnvironmentResistance);
            // Resistance scales severity linearly unless it is ignored. A severity of 0.4 with 0.5
            // resistance gives 0.2.
            float adjustedSeverity = kurinGasModExtension.ignoreToxicEnvironmentResistance ? severityToAdd : severityToAdd * (1 - gasResistanceFactor);

            // Apply Gas Hediff on Pawn
            if (!kurinGasModExtension.affectedBodyPartDef.NullOrEmpty())
            {
                // A body with no matching part ends the method here, before any damage or fire is
                // applied.
                List<BodyPartRecord> bodyParts = GetAffectedBodyParts(pawn, kurinGasModExtension.affectedBodyPartDef);
                if (bodyParts == null || bodyParts.Count <= 0)
                {
                    return;
                }

                // Severity is split evenly over every matching part, so 0.2 over two lungs adds
                // 0.1 to each.
                adjustedSeverity /= bodyParts.Count;

                foreach (BodyPartRecord part in bodyParts)
                {
                    if (pawn.health.hediffSet.HasHediff(hediffToAdd, part))
                    {
                        // Raises only the hediff of this def that sits on this part.
                        for (int i = 0; i < pawn.health.hediffSet.hediffs.Count; i++)
                        {
                            // Matches both the def and the exact part record, so a hediff of the
                            // same def on the other lung is left alone.
                            if (pawn.health.hediffSet.hediffs[i].def == hediffToAdd && pawn.health.hediffSet.hediffs[i].Part == part)
                            {
                                pawn.health.hediffSet.hediffs[i].Severity += adjustedSeverity;
                            }
                        }
                    }
                    else
                    {
                        Hediff hediffforpart = HediffMaker.MakeHediff(hediffToAdd, pawn);
                        hediffforpart.Severity = adjustedSeverity;
                        pawn.health.AddHediff(hediffforpart, part);
                    }
                }
            }
            else
            {
                if (pawn.health.hediffSet.HasHediff(hediffToAdd))
                {
                    // Without a part list, the severity goes to the first hediff of this def
                    // wherever it sits, or to a new whole-body hediff.
                    Hediff hediffOfDefToAdd = pawn.health.hediffSet.GetFirstHediffOfDef(hediffToAdd);
                    hediffOfDefToAdd.Severity += adjustedSeverity;
                }
                else
                {
                    Hediff hediffforpawn = HediffMaker.MakeHediff(hediffToAdd, pawn);
                    hediffforpawn.Severity = adjustedSeverity;
                    pawn.health.AddHediff(hediffforpawn);
                }
            }

            // Deal damage if applyDamage exist.
            int toDamage = kurinGasModExtension.applyDamageAmount;
            if (toDamage > 0)
            {
                // Uses the extension's damage def with 999 armor penetration and the gas as
                // instigator. The battle log entry uses the fire damage rule pack whatever the
                // damage def is.
                DamageInfo dinfo = new DamageInfo(kurinGasModExtension.applyDamageDef, toDamage, 999, -1, this);
                DamageWorker.DamageResult result = pawn.TakeDamage(dinfo);
                BattleLogEntry_DamageTaken battleLogEntry_DamageTaken = new BattleLogEntry_DamageTaken(pawn, RulePackDefOf.DamageEvent_Fire);
                Find.BattleLog.Add(battleLogEntry_DamageTaken);
                result.AssociateWithLog(battleLogEntry_DamageTaken);
            }

            // Set fire on pawn if incendiary.
            if (kurinGasModExtension.isIncendiary)
            {
                // Attaches a fire of size 0.15 to 0.25 to the pawn.
                FireUtility.TryAttachFire(pawn, Rand.Range(0.15f, 0.25f), this);
            }

            // Remove fire on pawn if cryo
            if (kurinGasModExtension.isCryo)
            {
                // Shrinks a fire attached to the pawn by the same 0.2 step used for cell fires,
                // destroying it below 0.1.
                Thing attachment = pawn?.GetAttachment(ThingDefOf.Fire);
                if (attachment != null)
                {
                    Fire fire = attachment as Fire;
                    if (fire != null && !fire.Destroyed)
                    {
                        fire.fireSize -= 0.19999999f;
                        if (fire.fireSize < 0.1f)
                        {
                            fire.Destroy();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Collect the body parts of the pawn whose def is in the list.
        /// </summary>
        public List<BodyPartRecord> GetAffectedBodyParts(Pawn pawn, List<BodyPartDef> list)
        {
            if (list.NullOrEmpty())
            {
                // An empty list gives null, which the caller treats the same as having no parts.
                return null;
            }
            // Scans every part of the race's body, so each record whose def is listed is returned,
            // for example both lungs for a listed lung def.
            BodyDef body = pawn.RaceProps.body;
            List<BodyPartRecord> affectedparts = new List<BodyPartRecord>();
            for (int i = 0; i < body.AllParts.Count; i++)
            {
                if (list.Contains(body.AllParts[i].def))
                {
                    affectedparts.Add(body.AllParts[i]);
                }
            }
            return affectedparts;
        }

        /// <summary>
        /// Pawn is immune if the pawn has one or more of these traitdef
        /// </summary>
        public bool HasImmunityTrait(Pawn pawn, List<TraitDef> list)
        {
            if (!list.NullOrEmpty())
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // Returns true on the first listed trait the pawn has.
                    Trait trait = pawn.story.traits.allTraits.Find((Trait traitToCheck) => traitToCheck.def == list[i]);
                    if (trait != null)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Pawn with Apparel that contains one or more ApparelDef on the immunityApparelDef list will not calculate the gas effect to the pawn.
        /// </summary>
        public bool CanBeAffectedToGas(Pawn pawn)
        {
            // Gate
            if (pawn == null)
            {
                return false;
            }

            // Flesh type
            if (!kurinGasModExtension.affectedFleshTypeDef.NullOrEmpty() && !kurinGasModExtension.affectedFleshTypeDef.Contains(pawn.RaceProps.FleshType))
            {
                // Each list filters only when it is non-empty. An empty flesh list allows every
                // flesh type, while a non-empty one rejects all others.
                return false;
            }

            // Race
            if (!kurinGasModExtension.affectedRaceDefName.NullOrEmpty() && !kurinGasModExtension.affectedRaceDefName.Contains(pawn.def.defName))
            {
                // Races are matched by def name string against the pawn's own def.
                return false;
            }

            // Trait
            if (!kurinGasModExtension.unaffectedTraitDef.NullOrEmpty() && pawn.story?.traits != null)
            {
                // Pawns without a story or traits skip the trait check and stay affected.
                if (HasImmunityTrait(pawn, kurinGasModExtension.unaffectedTraitDef))
                {
                    return false;
                }
            }

            // Apparel

            if (pawn.apparel != null && pawn.apparel.WornApparel != null)
            {
                foreach (Apparel apparel in pawn.apparel.WornApparel)
                {
                    if (!kurinGasModExtension.immunityApparelDef.NullOrEmpty())
                    {
                        // Immunity apparel is matched by def name, and any one worn piece is
                        // enough.
                        if (kurinGasModExtension.immunityApparelDef.Contains(apparel.def.defName))
                        {
                            return false;
                        }
                    }

                    // Apparel flagged immune to toxic gas exposure also blocks this gas, whatever
                    // its effects.
                    if (apparel.def.apparel.immuneToToxGasExposure)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
