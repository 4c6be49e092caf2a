/*
 * Quest node that builds a food trading shuttle for the slate's map and stores it under the
 * storeAs name, with its capitalized label under that name plus "_label".
 */
using RimWorld;
using RimWorld.QuestGen;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinTradingRequests;

internal class QuestNode_KurinTradingRequestsFood : QuestNode
{
	[NoTranslate]
	public SlateRef<string> storeAs;

	protected override bool TestRunInt(Slate slate)
	{
		// Without a map, test runs report that this node cannot run.
		if (slate.Get<Map>("map", null) == null)
		{
			return false;
		}
		return true;
	}

	protected override void RunInt()
	{
		Slate slate = QuestGen.slate;
		Thing shuttle = IncidentWorker_KurinTradingRequests.MakeFoodTradingShuttle(QuestGen.slate.Get<Map>("map"));
		QuestGen.slate.Set(storeAs.GetValue(slate), shuttle);
		QuestGen.slate.Set(storeAs.GetValue(slate) + "_label", shuttle.LabelCap);
	}
}
