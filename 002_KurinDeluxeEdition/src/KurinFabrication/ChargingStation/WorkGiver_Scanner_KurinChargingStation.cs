/*
 * Finds ingredient delivery work for charging stations that are in the Filling stage.
 * HasJobOnThing rejects stations that are forbidden, unreachable, unreservable or marked for
 * deconstruction, then looks for a pending request that a reachable ingredient can meet.
 * JobOnThing repeats that search and builds a job for the first match, carrying the ingredient to
 * the station. The station's def and the job's def come from a mod extension on the work giver's
 * def.
 */
using System;
using System.Collections.Generic;
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using RimWorld;
using Verse;
using Verse.AI;

namespace KurinDeluxeEdition.KurinFabrication.ChargingStation;

public class WorkGiver_Scanner_KurinChargingStation : WorkGiver_Scanner
{
	private DefModExtension_KurinFabricatorWorkGiver workGiverProperties;

	public override ThingRequest PotentialWorkThingRequest => ThingRequest.ForDef(WorkGiverProperties.thingDef);

	public override PathEndMode PathEndMode => PathEndMode.Touch;

	/// <summary>
	/// Read once from the def's mod extension and then cached; a def without the extension leaves
	/// it null, so it is read again on each access.
	/// </summary>
	public DefModExtension_KurinFabricatorWorkGiver WorkGiverProperties
	{
		get
		{
			if (workGiverProperties == null)
			{
				workGiverProperties = def.GetModExtension<DefModExtension_KurinFabricatorWorkGiver>();
			}

			return workGiverProperties;
		}
	}

	public override bool HasJobOnThing(Pawn pawn, Thing t, bool forced = false)
	{
		if (!(t is Building_KurinChargingStation building_KurinCharger) ||
		    building_KurinCharger.printingStage != PrintingStage.Filling)
		{
			return false;
		}

		if (t.IsForbidden(pawn) || !pawn.CanReserveAndReach(t, PathEndMode.Touch, pawn.NormalMaxDanger(), 1, -1, null, forced))
		{
			return false;
		}

		if (pawn.Map.designationManager.DesignationOn(t, DesignationDefOf.Deconstruct) != null)
		{
			return false;
		}

		// One pending request with a findable ingredient is enough to offer the job.
		IEnumerable<KurinFabricator_RequestUtility> pendingRequests =
			building_KurinCharger.ingredientsUtility.PendingRequests();
		bool result = false;
		if (pendingRequests != null)
		{
			foreach (KurinFabricator_RequestUtility request in pendingRequests)
			{
				if (FindIngredient(pawn, building_KurinCharger, request) != null)
				{
					result = true;
					break;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Expects a thing that HasJobOnThing accepted, since the cast result is used without a check.
	/// </summary>
	public override Job JobOnThing(Pawn pawn, Thing fabricator, bool forced = false)
	{
		Building_KurinChargingStation building_KurinCharger = fabricator as Building_KurinChargingStation;
		IEnumerable<KurinFabricator_RequestUtility> pendingRequests =
			building_KurinCharger.ingredientsUtility.PendingRequests();
		if (pendingRequests != null)
		{
			foreach (KurinFabricator_RequestUtility request in pendingRequests)
			{
				Thing thing = FindIngredient(pawn, building_KurinCharger, request);
				if (thing != null)
				{
					// Targets are the ingredient first and the station second. The count is the
					// request's amount, which is capped by how much the pawn picks up.
					return new Job(WorkGiverProperties.jobDef, thing, fabricator)
					{
						count = request.amount
					};
				}
			}
		}

		return null;
	}

	private Thing FindIngredient(Pawn pawn, Building_KurinChargingStation building_KurinCharger,
		KurinFabricator_RequestUtility request)
	{
		if (request != null)
		{
			Predicate<Thing> extraPredicate = request.ExtraPredicate();
			// Searches up to 69 cells for the closest reachable thing that fits the request and
			// that this pawn may use and reserve.
			return GenClosest.ClosestThingReachable(pawn.Position, pawn.Map, request.Request(), PathEndMode.ClosestTouch,
				TraverseParms.For(pawn), 69f,
				(Thing x) => (!x.IsForbidden(pawn)) && pawn.CanReserve(x) &&
				            extraPredicate(x));
		}

		return null;
	}
}
