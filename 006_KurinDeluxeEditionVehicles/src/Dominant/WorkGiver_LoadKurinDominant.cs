/*
 * Gives pawns a job carrying the nearest missile item to a Dominant vehicle that still needs one.
 * HasJobOnThing filters the vehicle and gives a reason when it is full or no item is found.
 * JobOnThing builds the load job with the vehicle as target A, the item as target B and the count
 * that MissileDef still needs.
 */
using Verse.AI;
using Vehicles;
using Verse;
using RimWorld;

namespace KurinDeluxeEditionVehicles.Dominant;
public class WorkGiver_LoadKurinDominant : WorkGiver_Scanner
{
    public override ThingRequest PotentialWorkThingRequest => ThingRequest.ForDef(KurinVehicleDefOf.Kurin_Vehicle_Dominant);
    public override PathEndMode PathEndMode => PathEndMode.Touch;
    public override bool HasJobOnThing(Pawn pawn, Thing t, bool forced = false)
    {
        if (t is not VehiclePawn_KurinDominant vehiclePawn)
        {
            return false;
        }
        if (t.IsForbidden(pawn) || !pawn.CanReserveAndReach(t, PathEndMode.Touch, pawn.NormalMaxDanger()))
        {
            return false;
        }
        if (pawn.Map.designationManager.DesignationOn(t, DesignationDefOf.Deconstruct) != null)
        {
            return false;
        }
        if (t.IsBurning())
        {
            return false;
        }
        // A null MissileDef means a completed load that TickRare has not yet converted, so it is
        // reported as full too.
        if (vehiclePawn.missilesAmount >= vehiclePawn.missilesCap)
        {
            JobFailReason.Is("KurinDominantFull".Translate());
            return false;
        }
        ThingDef missileDef = vehiclePawn.MissileDef(out _);
        if (missileDef == null)
        {
            JobFailReason.Is("KurinDominantFull".Translate());
            return false;
        }
        if (FindMissile(pawn, missileDef) == null)
        {
            JobFailReason.Is("KurinDominantMissingMissile".Translate(missileDef.label).ToLower());
            return false;
        }
        return true;
    }
    public override Job JobOnThing(Pawn pawn, Thing t, bool forced = false)
    {
        if (t is not VehiclePawn_KurinDominant vehiclePawn)
        {
            return null;
        }
        // The search runs again here, so the item found may differ from the one seen in
        // HasJobOnThing.
        Thing missileItem = FindMissile(pawn, vehiclePawn.MissileDef(out var amount));
        if (missileItem == null)
        {
            return null;
        }
        return new Job(KurinVehicleDefOf.LoadKurinDominant, t, missileItem)
        {
            count = amount
        };
    }
    /// <summary>
    /// Finds the nearest reachable item of the def that is not forbidden and that the pawn can
    /// reserve. The search reaches up to 9999 cells, with deadly danger allowed.
    /// </summary>
    private Thing FindMissile(Pawn pawn, ThingDef def)
    {
        bool Validator(Thing x)
        {
            if (!x.IsForbidden(pawn) && pawn.CanReserve(x))
            {
                return true;
            }
            return false;
        }
        return GenClosest.ClosestThingReachable(pawn.Position, pawn.Map, ThingRequest.ForDef(def), PathEndMode.ClosestTouch, 
            TraverseParms.For(pawn, Danger.Deadly, TraverseMode.ByPawn, false), 9999f, Validator);
    }
}
