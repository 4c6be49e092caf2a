/*
 * Plays a party sound loop during a Kurin party ritual. Every 100 ticks it checks whether any lord
 * pawn stands in the gathering area around the target cell. If so, and the target has
 * CompKurinLightball and no loop is running, it spawns a sustainer at that cell. The sustainer is
 * maintained every tick and the reference is dropped on cleanup.
 */
using RimWorld;
using Verse;
using Verse.AI.Group;
using Verse.Sound;

namespace KurinDeluxeEdition.Party;

public class RitualBehaviorWorker_KurinParty : RitualBehaviorWorker
{
    //Sustainer
    private Sustainer soundPlaying;
    public override Sustainer SoundPlaying => soundPlaying;

    public RitualBehaviorWorker_KurinParty()
    {
    }

    public RitualBehaviorWorker_KurinParty(RitualBehaviorDef def) : base(def)
    {
    }

    public override void Tick(LordJob_Ritual ritual)
    {
        base.Tick(ritual);
        var thing = ritual.selectedTarget.Thing;
        // Presence is polled every 100 game ticks, and a new sustainer can only start on those
        // ticks.
        if (Current.Game.tickManager.TicksGame % 100 == 0)
        {
            SoundDef soundToPlay = null;
            foreach (var pawn in ritual.lord.ownedPawns)
            {
                if (pawn.Position.InGatheringArea(ritual.selectedTarget.Cell, ritual.Map))
                {
                    soundToPlay = SoundDef.Named("Kurin_Sound_PartySustainer");
                    break;
                }
            }

            // A sustainer is only spawned when none exists or the previous one has ended, so loops
            // never stack.
            if (thing != null && thing.TryGetComp<CompKurinLightball>() != null && ((soundPlaying == null || soundPlaying.Ended) && soundToPlay is { sustain: true }))
                soundPlaying = soundToPlay.TrySpawnSustainer(SoundInfo.InMap(new TargetInfo(ritual.selectedTarget.Cell, ritual.selectedTarget.Map), MaintenanceType.PerTick));
        }
        
        // PerTick maintenance means the sustainer must be maintained each tick or it will end.
        if (soundPlaying is { Ended: false })
        {
            soundPlaying.Maintain();
        }
    }

    public override void Cleanup(LordJob_Ritual ritual)
    {
        base.Cleanup(ritual);
        // Clearing the reference lets a later ritual on the same worker start a fresh sustainer.
        soundPlaying = null;
    }
}
