/*
 * Exosuit turret that stays disabled while the vehicle is undrafted and picks how to draw itself
 * from two things: whether it is a melee slot and whether the vehicle is drafted. Ranged weapons
 * are drawn aimed when drafted and in the idle pose otherwise. Melee weapons only ever use the
 * idle pose and are hidden while the exosuit's turret progress is active, which firing starts.
 */
using RimWorld;
using SmashTools;
using UnityEngine;
using Verse;
using Vehicles;

namespace KurinDeluxeEditionVehicles.Exosuit;

public class VehicleTurret_KurinExosuit : VehicleTurret
{
    public VehicleTurret_KurinExosuit()
    {

    }
	
    public VehicleTurret_KurinExosuit(VehiclePawn vehicle) : base(vehicle)
    {

    }

    public VehicleTurret_KurinExosuit(VehiclePawn vehicle, VehicleTurret_KurinExosuit reference) : base(vehicle, reference)
    {

    }
	
    private DefModExtension_KurinExosuitTurret kurinExosuitTurretModExtension => turretDef.GetModExtension<DefModExtension_KurinExosuitTurret>();

    /// <summary>
    /// Adds being undrafted to the base disable conditions.
    /// </summary>
    public override bool TurretDisabled => TurretRestricted || !IsManned || !DeploymentSatisfied || !vehicle.Drafted || ComponentDisabled;

    public bool ShouldDrawWeapon => !NoGraphic && !WeaponIsMelee;

    public bool ShouldDrawMeleeWeapon
    {
        get
        {
            // Requires the vehicle to be a VehiclePawn_KurinExosuit; on any other vehicle a melee
            // weapon is never drawn.
            if (!NoGraphic && WeaponIsMelee)
            {
                if (vehicle is VehiclePawn_KurinExosuit kurinExosuit)
                {
                    if (!kurinExosuit.TurretProgressActive)
                    {
                        return true;
                    }
					
                }
            }

            return false;
        }
    }
    /// <summary>
    /// Property for checking if the weapon is a melee slot weapon
    /// </summary>
    public bool WeaponIsMelee
    {
        get
        {
            // A turret def without the exosuit extension counts as not melee.
            if(kurinExosuitTurretModExtension != null)
            {
                if(kurinExosuitTurretModExtension.isMeleeSlotWeapon)
                {
                    return true;
                }
            }
            return false;
        }
    }

    public override void DrawAt(Vector3 drawPos, Rot8 rot)
    {
        // A ranged weapon uses the aimed draw only while drafted. A melee weapon is hidden while
        // progress is active, but the targeter and aim pie are drawn in every case.
        if (ShouldDrawWeapon && vehicle.Drafted)
        {
            KurinExosuit_Utility.DrawExosuitTurret(this, drawPos, rot);
        }
        else if (ShouldDrawWeapon && !vehicle.Drafted)
        {
            KurinExosuit_Utility.DrawStaticExosuitTurret(this, drawPos, rot);
        }
        else if (ShouldDrawMeleeWeapon)
        {
            KurinExosuit_Utility.DrawStaticExosuitTurret(this, drawPos, rot);
        }
        
        DrawTargeter();
        DrawAimPie();
    }

    public override void Draw()
    {
        // Uses the same branch choice as DrawAt, based on the vehicle's own draw position and full
        // rotation.
        if (ShouldDrawWeapon && vehicle.Drafted)
        {
            KurinExosuit_Utility.DrawExosuitTurret(this, vehicle.FullRotation);
        }
        else if (ShouldDrawWeapon && !vehicle.Drafted)
        {
            KurinExosuit_Utility.DrawStaticExosuitTurret(this, vehicle.FullRotation);
        }
        else if (ShouldDrawMeleeWeapon)
        {
            KurinExosuit_Utility.DrawStaticExosuitTurret(this, vehicle.FullRotation);
        }

        DrawTargeter();
        DrawAimPie();
    }

    public override void PostTurretFire()
    {
        base.PostTurretFire();
        // After firing, melee turrets start the exosuit's turret progress, which hides the melee
        // graphic while it is active.
        if (WeaponIsMelee)
        {
            if (vehicle is VehiclePawn_KurinExosuit kurinExosuit)
            {
                kurinExosuit.StartTurretProgress();
            }

        }
    }
}
