/*
 * Finds hauling work for food apparatuses that are in the Filling stage. HasJobOnThing rejects
 * buildings that are forbidden, unreachable or marked for deconstruction. It then requires at
 * least one pending ingredient request with a matching item the pawn can reach. JobOnThing repeats
 * that search and builds a job for the first request that finds an item. Both go through
 * FindIngredient, so they agree on which items count.
 */
using System;
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using RimWorld;
using Verse;
using Verse.AI;


namespace KurinDeluxeEdition.KurinFabrication.FoodApparatus;

public class WorkGiver_Scanner_KurinFoodApparatus : WorkGiver_Scanner
{
    /// <summary>
    /// Only things of the def named in this work giver's mod extension are scanned.
    /// </summary>
    public override ThingRequest PotentialWorkThingRequest => ThingRequest.ForDef(WorkGiverProperties.thingDef);

    private DefModExtension_KurinFabricatorWorkGiver workGiverProperties;
    public override PathEndMode PathEndMode => PathEndMode.Touch;

    public DefModExtension_KurinFabricatorWorkGiver WorkGiverProperties
    {
        get
        {
            // Looked up once from the def's mod extension and cached for later calls.
            if (workGiverProperties == null)
            {
                workGiverProperties = def.GetModExtension<DefModExtension_KurinFabricatorWorkGiver>();
            }

            return workGiverProperties;
        }
    }

    public override bool HasJobOnThing(Pawn pawn, Thing t, bool forced = false)
    {
        if (!(t is Building_KurinFoodApparatus building_KurinFoodApparatus)||building_KurinFoodApparatus.printingStage!=PrintingStage.Filling)
            return false;
        if (t.IsForbidden(pawn) || !pawn.CanReserveAndReach(t, PathEndMode.Touch, pawn.NormalMaxDanger(), 1, -1, null, forced))
            return false;
        if (pawn.Map.designationManager.DesignationOn(t, DesignationDefOf.Deconstruct) != null)
            return false;
        // Pending requests come from the building's tracker; a null result means there is nothing
        // to fetch.
        var pendingRequests = building_KurinFoodApparatus.ingredientsUtility.PendingRequests();
        var ingredientFound = false;
        if (pendingRequests != null)
        {
            foreach (var request in pendingRequests)
            {
                if (FindIngredient(pawn, building_KurinFoodApparatus, request) != null)
                {
                    ingredientFound = true;
                    break;
                }
            }
        }

        return ingredientFound;
    }

    public override Job JobOnThing(Pawn pawn, Thing fabricator, bool forced = false)
    {
        var building_KurinFoodApparatus = fabricator as Building_KurinFoodApparatus;
        var pendingRequests = building_KurinFoodApparatus.ingredientsUtility.PendingRequests();
        if (pendingRequests != null)
        {
            foreach (var request in pendingRequests)
            {
                var thing = FindIngredient(pawn, building_KurinFoodApparatus, request);
                // The ingredient is the first target and the building the second, and count is the
                // whole requested amount.
                if (thing != null) return new Job(WorkGiverProperties.jobDef, thing, fabricator){count = request.amount};
            }
        }
        return null;
    }

    private Thing FindIngredient(Pawn pawn, Building_KurinFoodApparatus building_KurinFoodApparatus,
        KurinFabricator_RequestUtility request)
    {
        if (request == null)
            return null;
        var extraPredicate = request.ExtraPredicate();
        // An item qualifies only if it is not forbidden for the pawn, the pawn can reserve it and
        // it passes the request's own predicate.
        Predicate<Thing> validator = (Thing x) =>
            !x.IsForbidden(pawn) && pawn.CanReserve(x) && extraPredicate(x);
        // Searches outward from the pawn for the closest reachable match within 69 cells, and
        // returns null if none is found.
        return GenClosest.ClosestThingReachable(pawn.Position, pawn.Map, request.Request(), PathEndMode.ClosestTouch,
            TraverseParms.For(pawn), 69f, validator);
    }
}
