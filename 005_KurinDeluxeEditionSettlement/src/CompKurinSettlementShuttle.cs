/*
 * On first spawn this shuttle comp draws a countdown between 600 and 1200 ticks, and the countdown
 * is saved across loads. When it reaches zero while the parent is spawned, the player is warned,
 * the shuttle leaves in its leaving skyfaller, and hostile crawlers drop onto a player home map.
 * The crawler count scales with player wealth, all crawlers share one drop pod, and each gets its
 * own assault lord.
 */
using System.Collections.Generic;
using KurinDeluxeEdition;
using RimWorld;
using Verse;

namespace KurinDeluxeEditionSettlement;

internal partial class CompKurinSettlementShuttle : ThingComp
{
	private int ticksToDepart;

	public new CompProperties_CompKurinSettlementShuttle Props => (CompProperties_CompKurinSettlementShuttle)props;

	public override void PostExposeData()
	{
		Scribe_Values.Look(ref ticksToDepart, "ticksToDepart", 0);
	}

	public override void CompTick()
	{
		if (ticksToDepart <= 0)
		{
			return;
		}
		ticksToDepart--;
		// Because the check comes after the decrement, departure fires at most once, since later
		// ticks return early. If the parent is not spawned at the moment the counter hits zero,
		// nothing departs and the counter stays at zero.
		if (ticksToDepart <= 0 && parent.Spawned)
		{
			var f = Find.FactionManager.FirstFactionOfDef(KurinDefOf.Kurin_Faction_Republic);
			Messages.Message("KurinShuttlesEvac".Translate(), parent, MessageTypeDefOf.NegativeEvent);
			SendAway();
			SendKillers();
			Messages.Message("KurinKillersNote".Translate(f.def.pawnsPlural, f.Name), MessageTypeDefOf.NegativeEvent);
		}
	}

	public override void PostSpawnSetup(bool respawningAfterLoad)
	{
		if (!respawningAfterLoad)
		{
			ticksToDepart = Rand.Range(600, 1200);
		}
	}

	private void SendKillers()
	{
		var anyPlayerHomeMap = Current.Game.AnyPlayerHomeMap;
		// The count is one crawler per 7500 player wealth, truncated. For example, 30000 wealth
		// gives 4 crawlers, while anything under 7500 gives 0 and the method returns before any
		// drop.
		var crawlerCount = (int)(WealthUtility.PlayerWealth / 7500f);
		var faction = Find.FactionManager.FirstFactionOfDef(KurinDefOf.Kurin_Faction_Republic);
		if (anyPlayerHomeMap == null)
		{
			return;
		}
		var center = anyPlayerHomeMap.Center;
		if (crawlerCount < 1)
		{
			return;
		}
		if (!DropCellFinder.TryFindDropSpotNear(center, anyPlayerHomeMap, out var result, allowFogged: false, canRoofPunch: false, allowIndoors: true))
		{
			return;
		}
		var dictionary = new Dictionary<Pawn, int>();
		dictionary.Add(KurinDefOf.Kurin_TickCrawlerMaker.root.Generate().FindPawn(), crawlerCount);
		var activeDropPodInfo = new ActiveDropPodInfo();
		foreach (KeyValuePair<Pawn, int> item in dictionary)
		{
			var count = item.Value;
			for (var i = 0; i < count; i++)
			{
				var pawn = KurinDefOf.Kurin_TickCrawlerMaker.root.Generate().FindPawn();
				activeDropPodInfo.innerContainer.TryAdd(pawn);
				// Each crawler gets a separate new assault lord for the republic faction, rather
				// than all of them joining one shared lord.
				KurinSettlement_Utility.MakeNewLord(faction, new LordJob_AssaultColony(faction, true, true, true, true, true, true, false), anyPlayerHomeMap, pawn);
			}
		}
		DropPodUtility.MakeDropPodAt(result, anyPlayerHomeMap, activeDropPodInfo);
	}

	/// <summary>
	/// The shuttle leaves the map in its leaving skyfaller.
	/// </summary>
	private void SendAway()
	{
		SkyfallerMaker.SpawnSkyfaller(Props.leavingSkyfaller, parent, parent.Position, parent.Map);
	}
}
