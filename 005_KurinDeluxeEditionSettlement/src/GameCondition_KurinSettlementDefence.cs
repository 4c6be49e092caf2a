/*
 * This game condition keeps a republic-owned settlement map defended and supplied while the
 * republic faction exists and is not defeated. Every 1500 ticks it fires a target beam: at a
 * random hostile third-party pawn outside the home area if the player is friendly to the republic,
 * or at a random free colonist if the player is hostile. Every 2000 ticks it sets each
 * republic-owned cooler to -12. Once a day it drops fine meals for the republic soldiers and sends
 * reinforcements while fewer than 48 are present. On that same daily tick it repairs and fully
 * refuels the map owner's buildings.
 */
using System.Collections.Generic;
using System.Linq;
using KurinDeluxeEdition;
using RimWorld;
using UnityEngine;
using Verse;

namespace KurinDeluxeEditionSettlement;

public class GameCondition_KurinSettlementDefence : GameCondition
{
	/// <summary>
	/// These static scratch lists are shared by all instances. Each one is cleared before it is
	/// filled and again after use, so none of them carries data between ticks.
	/// </summary>
	private static List<CompBreakdownable> breakdownables = new List<CompBreakdownable>();

	private static List<CompRefuelable> refuelables = new List<CompRefuelable>();

	private static List<CompTempControl> coolers = new List<CompTempControl>();

	public Faction factionRepublic => Find.FactionManager.FirstFactionOfDef(KurinDefOf.Kurin_Faction_Republic);

	public Faction factionPlayer => Find.FactionManager.OfPlayer;

	public bool KurinsPresent
	{
		get
		{
			if (factionRepublic != null && !factionRepublic.defeated)
			{
				return true;
			}
			return false;
		}
	}

	public override void GameConditionTick()
	{
		base.GameConditionTick();
		if (Find.TickManager.TicksGame % 1500 == 0 && KurinsPresent)
		{
			// If the player is friendly but no hostile pawn qualifies, the else branch also fails,
			// because it requires hostility, so no beam fires on that tick.
			if (base.SingleMap != null && base.SingleMap.ParentFaction == factionRepublic && !factionPlayer.HostileTo(factionRepublic) && base.SingleMap.mapPawns.AllPawns.FindAll(HostileToPlayerInMap).TryRandomElement(out var hostileTarget))
			{
				hostileTarget.PositionHeld.LaunchDemocracy(base.SingleMap);
			}
			else if (base.SingleMap != null && base.SingleMap.ParentFaction == factionRepublic && factionPlayer.HostileTo(factionRepublic) && base.SingleMap.mapPawns.FreeColonists.TryRandomElement(out var colonistTarget))
			{
				colonistTarget.PositionHeld.LaunchDemocracy(base.SingleMap);
			}
		}
		if (Find.TickManager.TicksGame % 2000 == 0 && KurinsPresent && base.SingleMap != null && base.SingleMap.ParentFaction == factionRepublic)
		{
			var all = base.SingleMap.listerBuildings.allBuildingsNonColonist.FindAll(HasFriendlyCooler);
			coolers.Clear();
			foreach (var item in all)
			{
				for (var i = 0; i < all.Count; i++)
				{
					var compTempControl = all[i].TryGetComp<CompTempControl>();
					// The Contains check keeps each comp in the list only once, even though the
					// list is scanned repeatedly.
					if (compTempControl != null && !coolers.Contains(compTempControl))
					{
						coolers.Add(compTempControl);
					}
				}
			}
			for (var j = 0; j < coolers.Count; j++)
			{
				coolers[j].targetTemperature = -12f;
			}
			coolers.Clear();
		}
		if (Find.TickManager.TicksGame % GenDate.TicksPerDay != 0 || !KurinsPresent)
		{
			return;
		}
		var soldiers = base.SingleMap.mapPawns.AllPawnsSpawned.Where(IsKurinSoldier).ToList();
		var cachedNutrition = ThingDefOf.MealFine.ingestible.CachedNutrition;
		// The meal count targets 1.05 nutrition per soldier. For example, with 10 soldiers and a
		// meal worth 0.9 nutrition, 10 * 1.05 / 0.9 = 11.67, which rounds to 12 meals.
		var mealCount = Mathf.RoundToInt(soldiers.Count * 1.05f / cachedNutrition);
		var center = base.SingleMap.Center;
		if (DropCellFinder.TryFindDropSpotNear(center, base.SingleMap, out var dropSpot, allowFogged: false, canRoofPunch: false, allowIndoors: true))
		{
			var dictionary = new Dictionary<ThingDef, int>();
			dictionary.Add(ThingDef.Named("MealFine"), mealCount);
			var activeDropPodInfo = new ActiveDropPodInfo();
			foreach (KeyValuePair<ThingDef, int> item2 in dictionary)
			{
				var key = item2.Key;
				var count = item2.Value;
				for (var k = 0; k < count; k++)
				{
					var thing = ThingMaker.MakeThing(key);
					// Meals arrive forbidden, so player pawns leave them alone until they are
					// unforbidden.
					thing.SetForbidden(value: true, warnOnFail: false);
					activeDropPodInfo.innerContainer.TryAdd(thing);
				}
			}
			DropPodUtility.MakeDropPodAt(dropSpot, base.SingleMap, activeDropPodInfo);
		}
		var soldierCount = base.SingleMap.mapPawns.AllPawns.FindAll(IsKurinSoldier).Count;
		if (soldierCount < 48)
		{
			// The current soldier count is passed as the pawn count, so each drop doubles the
			// garrison. For example, 20 soldiers bring 20 more, for 40, while 0 soldiers produce
			// an empty pod.
			KurinSettlement_Utility.DropReinfonce(center, base.SingleMap, soldierCount, KurinDefOf.Kurin_KurinSoldierMaker, customLord: true, factionRepublic);
		}
		if (base.SingleMap != null && base.SingleMap.ParentFaction == factionRepublic)
		{
			// ToBeRepaired matches every spawned building of the map's owner, so all of them are
			// repaired and refueled, not only broken or empty ones.
			var all2 = base.SingleMap.listerBuildings.allBuildingsNonColonist.FindAll(ToBeRepaired);
			breakdownables.Clear();
			foreach (var item3 in all2)
			{
				for (var l = 0; l < all2.Count; l++)
				{
					var compBreakdownable = all2[l].TryGetComp<CompBreakdownable>();
					if (compBreakdownable != null && !breakdownables.Contains(compBreakdownable))
					{
						breakdownables.Add(compBreakdownable);
					}
				}
			}
			for (var m = 0; m < breakdownables.Count; m++)
			{
				breakdownables[m].Notify_Repaired();
			}
			breakdownables.Clear();
			refuelables.Clear();
			foreach (var item4 in all2)
			{
				for (var n = 0; n < all2.Count; n++)
				{
					var compRefuelable = all2[n].TryGetComp<CompRefuelable>();
					if (compRefuelable != null && !refuelables.Contains(compRefuelable))
					{
						refuelables.Add(compRefuelable);
					}
				}
			}
			for (var num4 = 0; num4 < refuelables.Count; num4++)
			{
				// Refuel is asked for the full capacity, which CompRefuelable caps, so each
				// building ends up full.
				var totalFuelSpace = refuelables[num4].Props.fuelCapacity;
				refuelables[num4].Refuel(totalFuelSpace);
			}
			refuelables.Clear();
		}
	}

	private bool HostileToPlayerInMap(Pawn p)
	{
		// A target must be an undowned pawn of a third faction that is hostile to the republic or
		// to the player. It must also stand outside the player's home area and must not be a
		// prisoner held in a prison cell.
		if (p.Spawned && !p.DeadOrDowned && p.Faction != null && p.Faction != factionRepublic && p.Faction != factionPlayer && (p.Faction.HostileTo(factionRepublic) || p.Faction.HostileTo(factionPlayer)) && !base.SingleMap.areaManager.Home[p.Position])
		{
			return !p.IsPrisonerInPrisonCell();
		}
		return false;
	}

	private bool HasFriendlyCooler(Building b)
	{
		if (b.Spawned && b.Faction == base.SingleMap.ParentFaction)
		{
			return b is Building_Cooler;
		}
		return false;
	}

	private bool IsKurinSoldier(Pawn p)
	{
		if (p.Spawned && !p.Dead)
		{
			return p.Faction == factionRepublic;
		}
		return false;
	}

	private bool ToBeRepaired(Building b)
	{
		if (b.Spawned)
		{
			return b.Faction == base.SingleMap.ParentFaction;
		}
		return false;
	}
}
