/*
 * These helpers are shared by the settlement code: a beam strike at a cell, a one-pod
 * reinforcement drop, and lord creation. DropReinfonce finds a drop spot near the cell and
 * generates pawns from the given thing set maker. When customLord is set, it gives each pawn its
 * own peaceful defend lord centered on the drop spot. MakeNewLord registers the lord with the map,
 * starts the job's first toil and adds the pawn.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI.Group;

namespace KurinDeluxeEditionSettlement;

public static class KurinSettlement_Utility
{
	/// <summary>
	/// The mote is cast to Mote_KurinSettlementBeam, and if the named def yields any other type,
	/// the null-conditional skips the launch.
	/// </summary>
	public static void LaunchDemocracy(this IntVec3 cell, Map map)
	{
		(MoteMaker.MakeStaticMote(cell.ToVector3Shifted(), map, ThingDef.Named("Kurin_Mote_Target_Beam"), 2f, true) as Mote_KurinSettlementBeam)?.LaunchDemocracy(4f);
	}

	public static void DropReinfonce(IntVec3 cell, Map map, int pawnCount, ThingSetMakerDef thingSetMakerDef, bool customLord, Faction faction = null)
	{
		if (!DropCellFinder.TryFindDropSpotNear(cell, map, out var result, allowFogged: false, canRoofPunch: false, allowIndoors: true))
		{
			return;
		}
		var thing = thingSetMakerDef.root.Generate().FindPawn();
		var dictionary = new Dictionary<Pawn, int>();
		dictionary.Add(thing, pawnCount);
		var activeDropPodInfo = new ActiveDropPodInfo();
		foreach (KeyValuePair<Pawn, int> item in dictionary)
		{
			var count = item.Value;
			// Spawns exactly pawnCount pawns into one pod, so pawnCount 0 still drops an empty pod.
			for (var i = 0; i < count; i++)
			{
				var pawn = thingSetMakerDef.root.Generate().FindPawn();
				activeDropPodInfo.innerContainer.TryAdd(pawn);
				if (customLord)
				{
					MakeNewLord(faction, new LordJob_DefendKurinSettlement_Peaceful(faction, result, true), map, pawn);
				}
			}
		}
		DropPodUtility.MakeDropPodAt(result, map, activeDropPodInfo);
	}

	public static Lord MakeNewLord(Faction faction, LordJob lordJob, Map map, Pawn pawn)
	{
		// A null map only logs a warning and returns null, so no lord is created and the pawn is
		// left without one.
		if (map == null)
		{
			Log.Warning("Tried to create a lord with null map.");
			return null;
		}
		var lord = new Lord
		{
			loadID = Find.UniqueIDsManager.GetNextLordID(),
			faction = faction
		};
		map.lordManager.AddLord(lord);
		lord.SetJob(lordJob, reinitialize: false);
		// The lord's graph exists only after SetJob builds it, so the starting toil can be entered
		// only after that call.
		lord.GotoToil(lord.Graph.StartingToil);
		if (pawn != null)
		{
			lord.AddPawn(pawn);
		}
		return lord;
	}
}
