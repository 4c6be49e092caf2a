/*
 * Work giver that sends pawns to carry ingredients to advanced fabricators. The scanner offers
 * only things of the def named in the work giver's mod extension; HasJobOnThing filters to
 * fabricators in the Filling stage that the pawn can reach and reserve and that are not marked for
 * deconstruction. Both HasJobOnThing and JobOnThing walk the fabricator's pending ingredient
 * requests in order and stop at the first one with a usable nearby ingredient, so they agree on
 * which request a job serves.
 */
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using RimWorld;
using Verse;
using Verse.AI;

namespace KurinDeluxeEdition.KurinFabrication.FabricatorAdvanced;

public class WorkGiver_Scanner_KurinFabricatorAdvanced : WorkGiver_Scanner
{
    /// <summary>
    /// Cached on first access; its thingDef and jobDef drive the scan target and the job that gets
    /// created.
    /// </summary>
    private DefModExtension_KurinFabricatorWorkGiver workGiverProperties;
    public override ThingRequest PotentialWorkThingRequest => ThingRequest.ForDef(WorkGiverProperties.thingDef);
    public override PathEndMode PathEndMode => PathEndMode.Touch;

    public DefModExtension_KurinFabricatorWorkGiver WorkGiverProperties
    {
        get
        {
            return workGiverProperties ??=
                def.GetModExtension<DefModExtension_KurinFabricatorWorkGiver>();
        }
    }

    public override bool HasJobOnThing(Pawn pawn, Thing t, bool forced = false)
    {
        // Any other building, or a fabricator in any stage but Filling, yields no work.
        if (t is not Building_KurinFabricatorAdvanced building_KurinFabricatorAdvanced ||
            building_KurinFabricatorAdvanced.printingStage != PrintingStage.Filling)
        {
            return false;
        }

        if (t.IsForbidden(pawn) || !pawn.CanReserveAndReach(t, PathEndMode.Touch,
            pawn.NormalMaxDanger(), 1, -1, null, forced))
        {
            return false;
        }

        // A fabricator marked for deconstruction is never filled.
        if (pawn.Map.designationManager.DesignationOn(t, DesignationDefOf.Deconstruct) != null)
        {
            return false;
        }

        // Work exists as soon as any single pending request has a reachable ingredient; a null
        // list or one where nothing is found returns false.
        var pendingRequests = building_KurinFabricatorAdvanced.ingredientsUtility.PendingRequests();
        var ingredientFound = false;
        if (pendingRequests != null)
        {
            foreach (var request in pendingRequests)
            {
                if (FindIngredient(pawn, building_KurinFabricatorAdvanced, request) == null)
                {
                    continue;
                }

                ingredientFound = true;
                break;
            }
        }

        return ingredientFound;
    }

    /// <summary>
    /// Relies on HasJobOnThing having accepted this thing, so the cast and the request search
    /// match.
    /// </summary>
    public override Job JobOnThing(Pawn pawn, Thing fabricator, bool forced = false)
    {
        var building_KurinFabricatorAdvanced = fabricator as Building_KurinFabricatorAdvanced;
        var pendingRequests = building_KurinFabricatorAdvanced.ingredientsUtility.PendingRequests();
        if (pendingRequests != null)
        {
            foreach (var request in pendingRequests)
            {
                var ingredient = FindIngredient(pawn, building_KurinFabricatorAdvanced, request);
                if (ingredient is null)
                {
                    continue;
                }

                // Target A is the ingredient to fetch and target B the fabricator; the job carries
                // the request's full amount as its count.
                return new Job(WorkGiverProperties.jobDef, ingredient, fabricator)
                {
                    count = request.amount
                };
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the closest reachable thing matching the request's ThingRequest that the pawn may
    /// use and reserve and that passes the request's extra predicate, or null for a null request.
    /// </summary>
    private Thing FindIngredient(Pawn pawn,
        Building_KurinFabricatorAdvanced building_KurinFabricatorAdvanced,
        KurinFabricator_RequestUtility request)
    {
        if (request is not null)
        {
            var extraPredicate = request.ExtraPredicate();
            // The search stops at 69 cells from the pawn, so farther stock is ignored even when it
            // exists.
            return GenClosest.ClosestThingReachable(pawn.Position, pawn.Map, request.Request(),
                PathEndMode.ClosestTouch,
                TraverseParms.For(pawn),
                maxDistance: 69f,
                validator: x => !x.IsForbidden(pawn) &&
                                pawn.CanReserve(x) && extraPredicate(x));
        }


        return null;
    }
}
