/*
 * Quest node that builds an exotic trading shuttle for the slate's map and stores it under the
 * storeAs name so later nodes can read it.
 */
using RimWorld;
using RimWorld.QuestGen;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinTradingRequests;

internal class QuestNode_KurinTradingRequestsExotic : QuestNode
{
	[NoTranslate]
	public SlateRef<string> storeAs;

	protected override bool TestRunInt(Slate slate)
	{
		if (slate.Get<Map>("map", null) == null)
		{
			return false;
		}
		return true;
	}

	protected override void RunInt()
	{
		Slate slate = QuestGen.slate;
		Thing shuttle = IncidentWorker_KurinTradingRequests.MakeExoticTradingShuttle(QuestGen.slate.Get<Map>("map"));
		QuestGen.slate.Set(storeAs.GetValue(slate), shuttle);
		// The label key is the storeAs name with "_label" appended.
		QuestGen.slate.Set(storeAs.GetValue(slate) + "_label", shuttle.LabelCap);
	}
}
