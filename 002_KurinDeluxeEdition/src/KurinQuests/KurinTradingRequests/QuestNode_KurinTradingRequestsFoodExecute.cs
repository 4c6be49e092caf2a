/*
 * Adds a quest part that lands a food trading shuttle on the slate's map when the quest's inSignal
 * fires. The node runs only when the slate holds a map.
 */
using RimWorld;
using RimWorld.QuestGen;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinTradingRequests;

internal class QuestNode_KurinTradingRequestsFoodExecute : QuestNode
{
  public SlateRef<Thing> shuttle;

  protected override bool TestRunInt(Slate slate) => slate.Get<Map>(name: "map") != null;

  protected override void RunInt()
  {
    Slate slate = QuestGen.slate;
    QuestPart_KurinTradingRequestsFood questPart = new QuestPart_KurinTradingRequestsFood();
    questPart.map = slate.Get<Map>(name: "map");
    questPart.shuttle = this.shuttle.GetValue(slate);
    // A shuttle field that resolves to null gets a new food shuttle built for that map.
    if (questPart.shuttle == null)
      questPart.shuttle = IncidentWorker_KurinTradingRequests.MakeFoodTradingShuttle(questPart.map);
    // The tag is read from the slate key inSignal, not from a field on this node.
    questPart.inSignal = slate.Get<string>(name: "inSignal");
    QuestGen.quest.AddPart(questPart);
  }
}
