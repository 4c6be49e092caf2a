using System.Collections.Generic;
using Vehicles;
using Verse;

namespace KurinDeluxeEditionVehicles.Exosuit;

/// <summary>Whether the suit is a titan, and its primary and secondary weapons (turret keys and the turrets to swap in).</summary>
public class DefModExtension_KurinExosuit : DefModExtension
{
    public bool isTitan;
    public bool exosuitCanEquipTwoWeapons;
    public string primaryWeaponKey;
    public string secondaryWeaponKey;
    public bool secondaryWeaponLockedByUpgrade;
    public string secondaryWeaponUpgradeKey;
    public List<VehicleTurret> turrets;
}
