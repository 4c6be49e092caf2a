/*
 * Quest node that adds an exotic trading quest part holding the slate's map, a shuttle and the
 * slate's inSignal. The shuttle comes from the shuttle slate reference.
 */
using RimWorld.QuestGen;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinTradingRequests;

internal class QuestNode_KurinTradingRequestsExoticExecute : QuestNode
{
	public SlateRef<Thing> shuttle;

	protected override bool TestRunInt(Slate slate)
	{
		return slate.Get<Map>("map") != null;
	}

	protected override void RunInt()
	{
		Slate slate = QuestGen.slate;
		QuestPart_KurinTradingRequestsExotic questPart_KurinTradingRequestsExotic = new QuestPart_KurinTradingRequestsExotic();
		questPart_KurinTradingRequestsExotic.map = slate.Get<Map>("map");
		questPart_KurinTradingRequestsExotic.shuttle = shuttle.GetValue(slate);
		// With no shuttle on the slate, a new exotic shuttle is built for the map so the part
		// still has one.
		if (questPart_KurinTradingRequestsExotic.shuttle == null)
		{
			questPart_KurinTradingRequestsExotic.shuttle = IncidentWorker_KurinTradingRequests.MakeExoticTradingShuttle(questPart_KurinTradingRequestsExotic.map);
		}
		questPart_KurinTradingRequestsExotic.inSignal = slate.Get<string>("inSignal");
		QuestGen.quest.AddPart(questPart_KurinTradingRequestsExotic);
	}
}
