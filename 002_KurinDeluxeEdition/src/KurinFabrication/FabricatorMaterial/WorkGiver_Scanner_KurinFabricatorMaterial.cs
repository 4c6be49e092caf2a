/*
 * Gives pawns hauling jobs that carry ingredients to a material fabricator while it is in its
 * Filling stage. HasJobOnThing and JobOnThing both walk the building's pending ingredient requests
 * and pass each to FindIngredient. FindIngredient searches for the closest reachable, unforbidden
 * and reservable thing that fits the request. The first request with a match becomes a job whose
 * targets are that ingredient and the fabricator.
 */
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using RimWorld;
using Verse;
using Verse.AI;

namespace KurinDeluxeEdition.KurinFabrication.FabricatorMaterial {
	public class WorkGiver_Scanner_KurinFabricatorMaterial : WorkGiver_Scanner {
		private DefModExtension_KurinFabricatorWorkGiver workGiverProperties;

		/// <summary>
		/// Only things of the def named in the mod extension are scanned, so the extension must
		/// exist on this work giver's def or this throws.
		/// </summary>
		public override ThingRequest PotentialWorkThingRequest => ThingRequest.ForDef(WorkGiverProperties.thingDef);

		public override PathEndMode PathEndMode => PathEndMode.Touch;

		public DefModExtension_KurinFabricatorWorkGiver WorkGiverProperties
		{
			get {
				// The extension is looked up once and cached; if the def has none, the lookup
				// repeats on every access and stays null.
				if (workGiverProperties == null) {
					workGiverProperties = def.GetModExtension<DefModExtension_KurinFabricatorWorkGiver>();
				}

				return workGiverProperties;
			}
		}

		public override bool HasJobOnThing(Pawn pawn, Thing t, bool forced = false) {
			// Only fabricators waiting for ingredients qualify; any other thing or printing stage
			// yields no job.
			if (!(t is Building_KurinFabricatorMaterial building_KurinFabricatorMaterial) ||
			    building_KurinFabricatorMaterial.printingStage != PrintingStage.Filling) {
				return false;
			}

			if (t.IsForbidden(pawn) ||
			    !pawn.CanReserveAndReach(t, PathEndMode.Touch, pawn.NormalMaxDanger(), 1, -1, null, forced)) {
				return false;
			}

			// A fabricator marked for deconstruction receives no more ingredients.
			if (pawn.Map.designationManager.DesignationOn(t, DesignationDefOf.Deconstruct) != null) {
				return false;
			}

			var pendingRequests = building_KurinFabricatorMaterial.ingredientsUtility.PendingRequests();
			var result = false;
			// A null request list means nothing is pending; the first request with an ingredient
			// in reach makes the answer true.
			if (pendingRequests != null) {
				foreach (var request in pendingRequests) {
					if (FindIngredient(pawn, building_KurinFabricatorMaterial, request) != null) {
						result = true;

						break;
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Repeats the search from HasJobOnThing, targeting the first ingredient found together
		/// with the fabricator, and asks to carry the request's full amount.
		/// </summary>
		public override Job JobOnThing(Pawn pawn, Thing fabricator, bool forced = false) {
			var building_KurinFabricatorMaterial = fabricator as Building_KurinFabricatorMaterial;
			var pendingRequests = building_KurinFabricatorMaterial.ingredientsUtility.PendingRequests();
			if (pendingRequests != null) {
				foreach (var request in pendingRequests) {
					var thing = FindIngredient(pawn, building_KurinFabricatorMaterial, request);
					if (thing != null) {
						return new Job(WorkGiverProperties.jobDef, thing, fabricator) {
							count = request.amount
						};
					}
				}
			}

			return null;
		}

		private Thing FindIngredient(Pawn pawn, Building_KurinFabricatorMaterial building_KurinFabricatorMaterial,
			KurinFabricator_RequestUtility request) {
			// A null request finds nothing.
			if (request != null) {
				var filter = request.ExtraPredicate();
				// The search is capped at 69 cells from the pawn, and the request's own extra
				// filter is combined with the forbidden and reservation checks.
				return GenClosest.ClosestThingReachable(pawn.Position, pawn.Map, request.Request(),
					PathEndMode.ClosestTouch, TraverseParms.For(pawn), 69f,
					x => !x.IsForbidden(pawn) && pawn.CanReserve(x) && filter(x));
			}

			return null;
		}
	}
}
