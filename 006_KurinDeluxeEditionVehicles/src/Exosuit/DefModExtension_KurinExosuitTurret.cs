using Verse;

namespace KurinDeluxeEditionVehicles.Exosuit;

/// <summary>An exosuit turret: whether it is a melee slot weapon, and where it rests per facing when idle.</summary>
public class DefModExtension_KurinExosuitTurret : DefModExtension
{
    public bool isMeleeSlotWeapon;
    public KurinExosuit_IdleDrawOffset idleDrawOffset;
}
