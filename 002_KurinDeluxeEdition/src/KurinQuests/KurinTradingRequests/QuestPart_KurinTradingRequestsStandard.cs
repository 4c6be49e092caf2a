/*
 * Holds a standard trading shuttle until the quest's inSignal arrives. It then points the
 * shuttle's trading-request comp at this part and lands the shuttle on the stored map. While held,
 * the shuttle is deep-saved with the part and the map is saved by reference.
 */
using System;
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinTradingRequests;

internal class QuestPart_KurinTradingRequestsStandard : QuestPart
{
  public string inSignal;

  public Thing shuttle;

  public Map map;

  public override void Notify_QuestSignalReceived(Signal signal)
  {
    base.Notify_QuestSignalReceived(signal);
    if (signal.tag != this.inSignal)
      return;
    // If no shuttle is held, for example on a repeat signal after an earlier landing, one is built
    // from the current map.
    if (this.shuttle == null && Find.CurrentMap != null)
      this.shuttle = IncidentWorker_KurinTradingRequests.MakeStandardTradingShuttle(Find.CurrentMap);
    CompKurinTradingRequests comp = this.shuttle.TryGetComp<CompKurinTradingRequests>();
    if (comp != null)
      comp.tradingRequestStandard = this;
    IncidentWorker_KurinTradingRequests.LandTradingShuttle(this.map, this.shuttle);
    // Clearing the field passes the shuttle over to the map, so this part stops deep-saving it,
    // and a later matching signal builds a new shuttle.
    this.shuttle = null;
  }

  public override void ExposeData()
  {
    base.ExposeData();
    Scribe_Values.Look<string>(ref this.inSignal, "inSignal");
    Scribe_Deep.Look<Thing>(ref this.shuttle, "shuttle", Array.Empty<object>());
    Scribe_References.Look<Map>(ref this.map, "map");
  }

  public override void AssignDebugData()
  {
    base.AssignDebugData();
    // A random tag makes a clash with real quest signal tags unlikely.
    this.inSignal = "DebugSignal" + Rand.Int.ToString();
    this.shuttle = IncidentWorker_KurinTradingRequests.MakeStandardTradingShuttle(Find.CurrentMap);
  }

  public override void Cleanup()
  {
    base.Cleanup();
    // The null-conditional ends Cleanup when no shuttle is held, which is the case after a
    // landing.
    CompKurinTradingRequests comp = this.shuttle?.TryGetComp<CompKurinTradingRequests>();
    if (comp == null)
      return;
    comp.tradingRequestStandard = null;
  }
}
