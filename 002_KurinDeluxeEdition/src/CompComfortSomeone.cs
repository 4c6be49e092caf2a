/*
 * Ability effect that lets a caster talk a humanlike pawn out of a mental break. Valid screens the
 * target and the caster, and GizmoDisabled hides the command when the caster can't talk or
 * socialise. Apply scores the attempt with ChanceValue. At 41 or more it ends the target's break
 * and rewards the caster; otherwise it posts a failure message. On success it also tries a
 * goodwill bonus through TryFindFactionNotHostileToPlayer.
 */
using Verse;
using Verse.AI;
using Verse.Sound;
using RimWorld;
using System.Linq;
using UnityEngine;

namespace KurinDeluxeEdition;

public class CompComfortSomeone : CompAbilityEffect
{
    public new CompProperties_CompComfortSomeone Props => (CompProperties_CompComfortSomeone)props;

    public override void Apply(LocalTargetInfo target, LocalTargetInfo dest)
    {
        base.Apply(target, dest);
        Pawn pawn = target.Pawn;
        try
        {
            if (!pawn.InMentalState)
                return;

            // The score is fixed, not a dice roll. Social 10, talking 1, opinion 50 (×0.2 = 10),
            // mood 0.5, social impact 1, negotiation 1 and consciousness 1 give (10+10+0.5)×(2×1)
            // = 41, just enough to succeed.
            if (ChanceValue(parent.pawn, pawn) >= 41f)
            {
                pawn.MentalState.RecoverFromState();
                // Queued and current jobs are dropped so the pawn doesn't carry on with what the
                // break had it doing.
                pawn.jobs.ClearQueuedJobs();
                pawn.jobs.EndCurrentJob(JobCondition.InterruptForced);
                parent.pawn.skills.Learn(SkillDefOf.Social, 1000f, direct: true);
                parent.pawn.needs.mood.thoughts.memories.TryGainMemory(KurinDefOf.Kurin_ComfortedSomeone);
                MoteMaker.MakeAttachedOverlay(pawn, ThingDef.Named("Mote_ResurrectFlash"), Vector3.zero);
                SoundInfo info = SoundInfo.InMap(pawn);
                SoundDef.Named("Message_TaskCompletion").PlayOneShot(info);
                // The randomly picked faction must equal the target's faction, so when several
                // factions qualify the +5 goodwill lands on only some successes.
                if (TryFindFactionNotHostileToPlayer(out Faction faction) && pawn.Faction == faction)
                    pawn.Faction.TryAffectGoodwillWith(Faction.OfPlayer, 5, canSendMessage: true, canSendHostilityLetter: false, KurinDefOf.Kurin_ComfortedMember);
            }
            else
            {
                Messages.Message("KurinComfortingFailed".Translate(this.parent.pawn, pawn), new LookTargets(pawn), MessageTypeDefOf.NegativeEvent);
            }

        }
        catch (System.Exception ex)
        {
            // Only the exception message is logged; any effects applied before the failure stay in
            // place.
            Log.Error($"Something went wrong during executing comforting of someone by kurin. Exception message: {ex.Message}");
        }
    }

    public override bool GizmoDisabled(out string reason)
    {
        if (this.parent.pawn.needs == null || parent.pawn.Faction != Faction.OfPlayer)
        {
            // A caster without needs or outside the player faction loses the ability outright and
            // gets an empty reason.
            parent.pawn.abilities.abilities.Remove(parent);
            reason = string.Empty;
            return true;
        }

        if (!parent.pawn.health.capacities.CapableOf(PawnCapacityDefOf.Talking) || parent.pawn.skills.GetSkill(SkillDefOf.Social).TotallyDisabled)
        {
            reason = "KurinMustBeCapableOfTalkingAndSocial".Translate(parent.pawn.NameShortColored, PawnCapacityDefOf.Talking.label, SkillDefOf.Social.label);
            return true;
        }

        return base.GizmoDisabled(out reason);
    }

    public override bool Valid(LocalTargetInfo target, bool throwMessages = false)
    {
        // A target that isn't a pawn skips this check and is left to the base validation.
        if (target.HasThing && target.Thing is Pawn pawn &&
            (pawn.needs == null || pawn.Dead || !pawn.RaceProps.Humanlike || !pawn.InMentalState))
        {
            return false;
        }

        Pawn caster = parent.pawn;
        if (!caster.health.capacities.CapableOf(PawnCapacityDefOf.Talking) || caster.skills.GetSkill(SkillDefOf.Social).TotallyDisabled)
        {
            return false;
        }

        return base.Valid(target, throwMessages);
    }

    public bool TryFindFactionNotHostileToPlayer(out Faction faction)
    {
        return (from x in Find.FactionManager.AllFactions
                where !x.def.hidden && !x.IsPlayer && !x.defeated && x.leader != null &&
                      x.def.settlementGenerationWeight > 0f && !x.HostileTo(Faction.OfPlayer)
                select x).TryRandomElement(out faction);
    }

    /// <summary>
    /// Opinion is scaled by 0.2, so an opinion of ±100 moves the first factor by at most ±20.
    /// </summary>
    public float ChanceValue(Pawn doer, Pawn target)
    {
        int socialLevel = doer.skills.GetSkill(SkillDefOf.Social).Level;
        float talking = doer.health.capacities.GetLevel(PawnCapacityDefOf.Talking);
        float consLv = doer.health.capacities.GetLevel(PawnCapacityDefOf.Consciousness);
        float socialImpact = doer.GetStatValue(StatDefOf.SocialImpact);
        float negotiationAbility = doer.GetStatValue(StatDefOf.NegotiationAbility);
        float opinion = target.relations.OpinionOf(doer) * 0.2f;
        float mood = doer.needs.mood.CurLevelPercentage;
        float value = ((socialLevel * talking) + opinion + mood) * ((socialImpact + negotiationAbility) * consLv);
        Log.Message("[KTTFDE]: " + string.Format("{0}'s try on {1} => (({2} * {3}) + {4}({5}'s Opinion*0.2) + {6}) * (({7} + {8}) * {9}) = {10}", doer.NameShortColored, target.NameShortColored, socialLevel, talking, opinion, target.NameShortColored , mood, socialImpact, negotiationAbility, consLv, value));
        return value;
    }
}
