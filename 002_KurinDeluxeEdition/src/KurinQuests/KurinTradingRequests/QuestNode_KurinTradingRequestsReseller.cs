/*
 * Builds a reseller trading shuttle for the slate's map and stores it in the slate for later
 * nodes. The node runs only when the slate holds a map.
 */
using RimWorld;
using RimWorld.QuestGen;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinTradingRequests;

internal class QuestNode_KurinTradingRequestsReseller : QuestNode
{
  [NoTranslate]
  public SlateRef<string> storeAs;

  protected override bool TestRunInt(Slate slate) => slate.Get<Map>(name: "map") != null;

  protected override void RunInt()
  {
    Slate slate = QuestGen.slate;
    Thing shuttle = IncidentWorker_KurinTradingRequests.MakeResellerTradingShuttle(QuestGen.slate.Get<Map>(name: "map"));
    // Example: storeAs "shuttle" gives the keys shuttle for the Thing and shuttle_label for its
    // capitalised label.
    QuestGen.slate.Set<Thing>(this.storeAs.GetValue(slate), shuttle);
    QuestGen.slate.Set<string>(this.storeAs.GetValue(slate) + "_label", shuttle.LabelCap);
  }
}
