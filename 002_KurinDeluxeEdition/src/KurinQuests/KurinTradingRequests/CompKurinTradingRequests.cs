/*
 * The incident worker gives the shuttle a fresh trader in kurinTradeShuttle, and one of the five
 * quest-part links ties it to the quest that sent it. Its float menu orders a pawn onto the trade
 * job aimed at the shuttle, and each rare tick checks that quest to send the trader off.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;
using Verse.Sound;

namespace KurinDeluxeEdition.KurinQuests.KurinTradingRequests;

/// <summary>A Republic trading shuttle: its trader, the request that landed it, the landing sound, trading and leaving.</summary>
public class CompKurinTradingRequests : ThingComp
{
	public TradeShip kurinTradeShuttle;

	public QuestPart tradingRequestStandard;

	public QuestPart tradingRequestExotic;

	public QuestPart tradingRequestFood;

	public QuestPart tradingRequestMedical;

	public QuestPart tradingRequestReseller;

	public CompProperties_CompKurinTradingRequests Props => (CompProperties_CompKurinTradingRequests)props;

	/// <summary>
	/// The first non-null link, in this fixed order. With no link set it is null, and the shuttle
	/// then never leaves on its own.
	/// </summary>
	private QuestPart TradingRequest => tradingRequestStandard ?? tradingRequestExotic ?? tradingRequestFood ?? tradingRequestMedical ?? tradingRequestReseller;

	public override void PostSpawnSetup(bool respawningAfterLoad)
	{
		if (!respawningAfterLoad)
		{
			Props.soundImpact?.PlayOneShot(parent);
		}
	}

	public override IEnumerable<FloatMenuOption> CompFloatMenuOptions(Pawn selPawn)
	{
		yield return new FloatMenuOption("TradeWith".Translate(parent.LabelShort), delegate
		{
			selPawn.jobs.TryTakeOrderedJob(JobMaker.MakeJob(KurinDefOf.KurinTradingRequests_TradeWithShuttle, parent));
		});
	}

	public override void PostExposeData()
	{
		// The trader is saved whole with the shuttle. The quest parts are only referenced, since
		// their quests save them.
		Scribe_Deep.Look(ref kurinTradeShuttle, "kurinTradeShuttle");
		Scribe_References.Look(ref tradingRequestStandard, "tradingRequestStandard");
		Scribe_References.Look(ref tradingRequestExotic, "tradingRequestExotic");
		Scribe_References.Look(ref tradingRequestFood, "tradingRequestFood");
		Scribe_References.Look(ref tradingRequestMedical, "tradingRequestMedical");
		Scribe_References.Look(ref tradingRequestReseller, "tradingRequestReseller");
	}

	/// <summary>Once the quest of its request has ended and cleaned up its parts, the shuttle drops the link and leaves.</summary>
	public override void CompTickRare()
	{
		Quest quest = TradingRequest?.quest;
		if (quest == null || quest.State == QuestState.Ongoing)
		{
			return;
		}
		// The links are cleared first, so TradingRequest turns null and any later rare tick stops
		// at the check above.
		tradingRequestStandard = tradingRequestExotic = tradingRequestFood = tradingRequestMedical = tradingRequestReseller = null;
		kurinTradeShuttle.Depart();
		if (Props.leavingSkyfaller != null)
		{
			SkyfallerMaker.SpawnSkyfaller(Props.leavingSkyfaller, parent, parent.Position, parent.Map);
		}
		else
		{
			parent.Destroy();
		}
	}
}
