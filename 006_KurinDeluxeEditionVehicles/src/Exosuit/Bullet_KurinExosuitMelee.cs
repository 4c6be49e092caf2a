/*
 * Handles the impact of an exosuit melee projectile. It may spawn a glower thing and may deal an
 * explosion. It then plays a hit effect chosen by the struck pawn's flesh kind, or a landing
 * effect on a miss, and finally hands off to the base bullet impact. Glower settings come from a
 * projectile mod extension that is read from the def on every access. Effects are one-shot
 * effecters that are triggered and cleaned up at once.
 */
using KurinDeluxeEdition.KurinArmory.Glower;
using RimWorld;
using UnityEngine;
using Verse;

namespace KurinDeluxeEditionVehicles.Exosuit;

public class Bullet_KurinExosuitMelee : Bullet
{
    private DefModExtension_Projectile_KurinGlower kurinGlowerProjectileModExtension => def.GetModExtension<DefModExtension_Projectile_KurinGlower>();

    protected override void Impact(Thing hitThing, bool blockedByShield = false)
    {
        // By default the glower goes at the centre of the projectile's current cell. With
        // middleSpawn it sits halfway along the shot instead: origin (0,0,0) and destination
        // (4,0,2) give (2,0,1).
        Vector3 glowerPosition = base.PositionHeld.ToVector3Shifted();
        if (kurinGlowerProjectileModExtension.middleSpawn)
        {
            glowerPosition = (destination + origin) / 2;
        }

        SpawnBullet(glowerPosition);

        // The explosion is centred on the hit thing's cell, or on the destination cell when
        // nothing was hit. It uses the projectile's own damage and armor penetration.
        if (def.projectile.explosionRadius > 0f)
        {
            GenExplosion.DoExplosion(hitThing?.PositionHeld ?? destination.ToIntVec3(), Map,
                def.projectile.explosionRadius, def.projectile.damageDef, launcher,
                def.projectile.GetDamageAmount(this), def.projectile.GetArmorPenetration(this),
                SoundDef.Named("Kurin_Sound_Null"), equipmentDef, def);
            GenExplosion.NotifyNearbyPawnsOfDangerousExplosive(this, def.projectile.damageDef, launcher.Faction);
        }

        if (blockedByShield || hitThing != null)
        {
            try
            {
                // The checks run in order, so a pawn counted as mechanoid never gets the insect or
                // flesh effect. Every branch requires the shot not to be shield-blocked, so a
                // blocked shot plays no effect, and pawns of any other flesh type get none either.
                if (!blockedByShield && hitThing is Pawn { RaceProps: { } mechanoidRace } && (mechanoidRace.IsMechanoid || mechanoidRace.FleshType.defName == "Mechanoid" || mechanoidRace.corpseDef.IsWithinCategory(ThingCategoryDefOf.CorpsesMechanoid)))
                {
                    TriggerEffect(KurinVehicleDefOf.Damage_HitMechanoid, this.ExactPosition);
                }
                else if (!blockedByShield && hitThing is Pawn { RaceProps: { } insectRace } && insectRace.FleshType.defName == "Insectoid")
                {
                    TriggerEffect(KurinVehicleDefOf.Damage_HitInsect, this.ExactPosition);
                }
                else if (!blockedByShield && hitThing is Pawn { RaceProps: { } fleshRace } && fleshRace.FleshType.defName == "Normal")
                {
                    TriggerEffect(KurinVehicleDefOf.Damage_HitFlesh, this.ExactPosition);
                }
            }
            catch (System.Exception e)
            {
                Log.Error("Something went wrong during executing tesla arc. Exception message: " + e.Message);
            }
				
        }
        else
        {
            // A miss plays the def's landing effecter at the destination cell.
            TriggerEffect(def.projectile.landedEffecter, destination);
        }
        // This runs last, so the glower, explosion and effects above still use this projectile's
        // Map and position.
        base.Impact(hitThing, blockedByShield);
    }

    public void SpawnBullet(Vector3 glowerPosition)
    {
        if (kurinGlowerProjectileModExtension.spawnThingDef != null)
        {
            // Nothing spawns unless the extension names a def and the made thing is a KurinGlower.
            // The glower is set up with the computed position but spawned on the projectile's own
            // cell.
            if (ThingMaker.MakeThing(kurinGlowerProjectileModExtension.spawnThingDef) is KurinGlower glower)
            {
                glower.SetupGlower(launcher, glowerPosition, kurinGlowerProjectileModExtension.glowerOffset);
                GenSpawn.Spawn(glower, base.PositionHeld, Map);
            }
        }
    }
    public void TriggerEffect(EffecterDef effect, Vector3 position) => TriggerEffect(effect, IntVec3.FromVector3(position));

    /// <summary>
    /// A null effect does nothing. Otherwise the effecter is triggered once, with the same target
    /// as source and destination, and cleaned up right away, so it never needs ticking.
    /// </summary>
    public void TriggerEffect(EffecterDef effect, IntVec3 dest)
    {
        if (effect != null)
        {
            var target = new TargetInfo(dest, Map, false);
            var eff = effect.Spawn();
            eff.Trigger(target, target);
            eff.Cleanup();
        }
    }
}
