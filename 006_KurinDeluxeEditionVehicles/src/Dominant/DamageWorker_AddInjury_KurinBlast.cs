/*
 * Handles explosion damage one thing at a time, following the stock per-thing flow: each thing is
 * counted at most once per explosion, Bomb damage puts out fires instead of hurting them, and
 * pawns get a battle log entry and are staggered when wounded.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RimWorld;
using Verse;
using UnityEngine;
using Vehicles;
using Verse.Sound;

namespace KurinDeluxeEditionVehicles.Dominant
{
    public class DamageWorker_AddInjury_KurinBlast : DamageWorker_AddInjury
    {
        protected override void ExplosionDamageThing(Explosion explosion, Thing t, List<Thing> damagedThings, List<Thing> ignoredThings, IntVec3 cell)
        {
            var pawn = t as Pawn;

            if (t.def.category == ThingCategory.Mote || t.def.category == ThingCategory.Ethereal || damagedThings.Contains(t))
            {
                return;
            }
            // The thing is added to damagedThings before the ignore check, so an ignored thing is
            // also skipped if it shows up in another cell of the same blast.
            damagedThings.Add(t);
            if (ignoredThings != null && ignoredThings.Contains(t))
            {
                return;
            }

            // A fire hit by Bomb damage is removed outright and takes no damage.
            if (def == DamageDefOf.Bomb && t.def == ThingDefOf.Fire && !t.Destroyed)
            {
                t.Destroy(DestroyMode.Vanish);
                return;
            }

            float num;
            // A thing on the blast centre has no direction from it, so it gets a random angle from
            // 0 to 359 instead.
            if (t.Position == explosion.Position)
            {
                num = Rand.RangeInclusive(0, 359);
            }
            else
            {
                num = (t.Position - explosion.Position).AngleFlat;
            }
            DamageDef damageDef = def;
            // Damage and armour penetration are read for the cell being processed, not once for
            // the whole explosion.
            float amountInt = explosion.GetDamageAmountAt(cell);
            float armorPenetration = explosion.GetArmorPenetrationAt(cell);
            float angle = num;
            Thing instigator = explosion.instigator;
            ThingDef weapon = explosion.weapon;
            DamageInfo dinfo = new DamageInfo(damageDef, amountInt, armorPenetration, angle, instigator, null, weapon, DamageInfo.SourceCategory.ThingOrUnknown, explosion.intendedTarget);
            if (def.explosionAffectOutsidePartsOnly)
            {
                dinfo.SetBodyRegion(BodyPartHeight.Undefined, BodyPartDepth.Outside);
            }

            BattleLogEntry_ExplosionImpact battleLogEntry_ExplosionImpact = null;
            // Only pawns get a log entry; for other things the entry stays null when it is passed
            // to AssociateWithLog.
            if (pawn != null)
            {
                battleLogEntry_ExplosionImpact = new BattleLogEntry_ExplosionImpact(explosion.instigator, t, explosion.weapon, explosion.projectile, def);
                Find.BattleLog.Add(battleLogEntry_ExplosionImpact);
            }

            DamageResult damageResult = t.TakeDamage(dinfo);
            damageResult.AssociateWithLog(battleLogEntry_ExplosionImpact);
            if (pawn != null && damageResult.wounded)
            {
                // When stances is null the stagger is skipped; otherwise a wounded pawn is slowed
                // to 0.17 speed for 95 ticks.
                pawn.stances?.stagger.StaggerFor(95, 0.17f);
            }
        }
    }
}
