/*
 * Exosuit turret upgrade: unlocking reloads every turret whose def has no ammunition, and
 * refunding places a thing named in the upgrade's definition near the vehicle.
 */
using System.Linq;
using Verse;
using SmashTools;
using Vehicles;

namespace KurinDeluxeEditionVehicles.Exosuit;

public class TurretUpgrade_KurinExosuit : TurretUpgrade
{
    /// <summary>
    /// Def name of the thing placed on refund; a null or empty name skips the refund item.
    /// </summary>
    public string thingToRefund;
    
    public override void Unlock(VehiclePawn vehicle, bool unlockingAfterLoad)
    {
        base.Unlock(vehicle, unlockingAfterLoad);
        // Runs after the base unlock, including when unlocking after a load.
        RefillMelee(vehicle);
    }

    public override void Refund(VehiclePawn vehicle)
    {
        base.Refund(vehicle);
        DoRefund(vehicle);
    }
    
    public void RefillMelee(VehiclePawn vehicle)
    {
        var comp = vehicle.CompVehicleTurrets;
        if (comp != null)
        {
            foreach (VehicleTurret turret in comp.turrets.Where(x => x.turretDef.ammunition is null))
            {
                 turret.ReloadCannon();
            }
        }
    }
    
    public void DoRefund(VehiclePawn vehicle)
    {
        if (!thingToRefund.NullOrEmpty())
        {
            try
            {
                // Placed near the vehicle's cell. Failures while making or placing the thing are
                // logged, not thrown.
                GenPlace.TryPlaceThing(ThingMaker.MakeThing(ThingDef.Named(thingToRefund)), vehicle.Position, vehicle.Map, ThingPlaceMode.Near, null);
            }
            catch (System.Exception ex)
            {
                Log.Error("Something went wrong during refunding kurin upgrade. Exception message: " + ex.Message);
            }
        }
    }
}
