/*
 * Replaces the per-thing step of explosion damage. Each thing in a blast cell is recorded once and
 * may be skipped. Otherwise it is hit with damage built from the explosion's amount and
 * penetration at that cell. A pawn's hit is logged, and a wounded pawn is staggered.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.DamageWorker_Kurin;

public class DamageWorker_AddInjury_KurinBlast : DamageWorker_AddInjury
{
    protected override void ExplosionDamageThing(Explosion explosion, Thing t,
        List<Thing> damagedThings, List<Thing> ignoredThings, IntVec3 cell)
    {
        // Motes and ethereal things are never damaged. A thing already in damagedThings is not hit
        // again, so a thing reached through several cells takes damage only once.
        if (t.def.category is ThingCategory.Mote or ThingCategory.Ethereal || damagedThings.Contains(t))
        {
            return;
        }

        // This is added before the ignore check, so an ignored thing is also marked and skipped
        // for every later cell.
        damagedThings.Add(t);
        if (ignoredThings != null && ignoredThings.Contains(t))
        {
            return;
        }

        if (def == DamageDefOf.Bomb && t.def == ThingDefOf.Fire && !t.Destroyed)
        {
            t.Destroy();
            return;
        }

        float angleFlat;
        // A thing on the explosion's own cell has no direction from the centre, so it gets a
        // random whole-degree angle from 0 to 359.
        if (t.Position == explosion.Position)
        {
            angleFlat = Rand.RangeInclusive(0, 359);
        }
        else
        {
            angleFlat = (t.Position - explosion.Position).AngleFlat;
        }

        var damageDef = def;
        var damageAmountAt = explosion.GetDamageAmountAt(cell);
        var armorPenetrationAt = explosion.GetArmorPenetrationAt(cell);
        var angle = angleFlat;
        var instigator = explosion.instigator;
        var weapon = explosion.weapon;
        var damageInfo = new DamageInfo(damageDef, damageAmountAt, armorPenetrationAt, angle, instigator, null, weapon,
            DamageInfo.SourceCategory.ThingOrUnknown, explosion.intendedTarget);
        if (def.explosionAffectOutsidePartsOnly)
        {
            damageInfo.SetBodyRegion(BodyPartHeight.Undefined, BodyPartDepth.Outside);
        }

        BattleLogEntry_ExplosionImpact battleLogEntry_ExplosionImpact = null;
        var pawn = t as Pawn;
        if (pawn != null)
        {
            battleLogEntry_ExplosionImpact = new BattleLogEntry_ExplosionImpact(explosion.instigator, t,
                explosion.weapon, explosion.projectile, def);
            Find.BattleLog.Add(battleLogEntry_ExplosionImpact);
        }

        var damageResult = t.TakeDamage(damageInfo);
        damageResult.AssociateWithLog(battleLogEntry_ExplosionImpact);
        // Only pawns that were actually wounded stagger, for 95 ticks.
        if (pawn != null && damageResult.wounded)
        {
            pawn.stances?.stagger.StaggerFor(95);
        }
    }
}
