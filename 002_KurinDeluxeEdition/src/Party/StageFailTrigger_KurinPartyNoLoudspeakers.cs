/*
 * Fails a Kurin party stage unless a powered loudspeaker is near the ritual target. It looks for a
 * Kurin_Party_Loudspeaker within 12 cells of the target that shares its room and sits on a power
 * net with an active power source. A set def filter exempts targets of other defs, and the filter
 * is saved with the trigger.
 */
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.Party;

public class StageFailTrigger_KurinPartyNoLoudspeakers : StageFailTrigger
{
    public ThingDef onlyIfTargetIsOfDef;
    public const int maxDistance = 12;

    public override bool Failed(LordJob_Ritual ritual, TargetInfo spot, TargetInfo focus)
    {
        // With a filter set, any target of a different def, or no target thing, never fails this
        // trigger.
        if (onlyIfTargetIsOfDef != null && ritual.selectedTarget.Thing?.def != onlyIfTargetIsOfDef)
        {
            return false;
        }

        var thing = ritual.selectedTarget.Thing;
        // A missing or destroyed target counts as a failure.
        if (thing is not { Destroyed: false })
        {
            return true;
        }
        
        var things = thing.Map.listerBuldingOfDefInProximity.GetForCell(thing.Position, 12f,
            ThingDef.Named("Kurin_Party_Loudspeaker"));
        if (things.Count == 0)
        {
            return true;
        }

        foreach (var loudspeaker in things)
        {
            var compPowerTrader = loudspeaker.TryGetComp<CompPowerTrader>();
            // Only the first loudspeaker found in the same room with an active power source is
            // needed; any one keeps the stage running.
            if (loudspeaker.GetRoom() == thing.GetRoom() && compPowerTrader.PowerNet is { HasActivePowerSource: true })
            {
                return false;
            }
        }

        return true;
    }

    public override void ExposeData()
    {
        base.ExposeData();
        Scribe_Defs.Look(ref onlyIfTargetIsOfDef, "onlyIfTargetIsOfDef");
    }
}
