/*
 * A HediffGiver that adds its hediff to a Kurin's ear and tail parts when the pawn's mood sits at
 * or below its minor mental-break threshold. The check runs at most once per 1200 ticks per pawn.
 * Parts are matched by both def and custom label, and tails are skipped for pawns with the
 * one-tailed child backstory.
 */
using RimWorld;
using RimWorld.Planet;
using System;
using System.Linq;
using Verse;

namespace KurinDeluxeEdition.HediffGiver_Kurin
{
    public class HediffGiver_KurinMood : HediffGiver
    {
        /// <summary>
        /// IsHashIntervalTick offsets by the pawn's hash, so each pawn passes on one tick in 1200,
        /// staggered across pawns.
        /// </summary>
        public int CheckInterval => 1200;
		public override void OnIntervalPassed(Pawn pawn, Hediff cause)
		{
			// The giver does nothing when the animatedKurinBodyParts setting is on, for babies and
			// newborns, off-map or world pawns, or when a cause hediff is passed.
			if (!pawn.Spawned || pawn.Dead || ModSettings_Kurin.Instance.animatedKurinBodyParts || pawn.needs.mood == null 
				|| CaravanUtility.IsCaravanMember(pawn) || pawn.DevelopmentalStage == DevelopmentalStage.Baby 
				|| pawn.DevelopmentalStage == DevelopmentalStage.Newborn
				|| WorldPawnsUtility.IsWorldPawn(pawn) || cause != null || partsToAffect == null)
			{
				return;
			}
			foreach (BodyPartDef item in partsToAffect)
			{
				// FirstOrDefault returns null when the body has no part with this def and label,
				// so bodies without that part are skipped.
				BodyPartRecord matchingPartLeftEar = pawn.RaceProps.body.AllParts.FirstOrDefault(part => part.def == item && part.customLabel == "kurin left ear");
				// Example: if BreakThresholdMinor is 0.35 and mood is 0.30, the ear gets a new
				// hediff. At 0.40 it gets none.
				if (matchingPartLeftEar != null && matchingPartLeftEar.customLabel == "kurin left ear" && pawn.IsHashIntervalTick(CheckInterval)
					&& pawn.needs.mood.CurLevel <= pawn.mindState.mentalBreaker.BreakThresholdMinor)
				{
					Hediff hediff = HediffMaker.MakeHediff(this.hediff, pawn, matchingPartLeftEar);
					pawn.health.AddHediff(hediff);
				}
				BodyPartRecord matchingPartRightEar = pawn.RaceProps.body.AllParts.FirstOrDefault(part => part.def == item && part.customLabel == "kurin right ear");
				if (matchingPartRightEar != null && matchingPartRightEar.customLabel == "kurin right ear" && pawn.IsHashIntervalTick(CheckInterval)
					&& pawn.needs.mood.CurLevel <= pawn.mindState.mentalBreaker.BreakThresholdMinor)
				{
					Hediff hediff = HediffMaker.MakeHediff(this.hediff, pawn, matchingPartRightEar);
					pawn.health.AddHediff(hediff);
				}
				// This return ends the whole method, not just this iteration, so part defs later
				// in partsToAffect are not checked for one-tailed pawns.
				if (pawn.story.AllBackstories.Contains(KurinDefOf.Kurin_BackstoryChild_OneTailed))
				{
					return;
				}
				// Three tail parts are each looked up and given the hediff under the same interval
				// and mood test as the ears.
				BodyPartRecord matchingPartLeftTail = pawn.RaceProps.body.AllParts.FirstOrDefault(part => part.def == item && part.customLabel == "kurin left tail");
				if (matchingPartLeftTail != null && matchingPartLeftTail.customLabel == "kurin left tail" && pawn.IsHashIntervalTick(CheckInterval)
					&& pawn.needs.mood.CurLevel <= pawn.mindState.mentalBreaker.BreakThresholdMinor)
				{
					Hediff hediff = HediffMaker.MakeHediff(this.hediff, pawn, matchingPartLeftTail);
					pawn.health.AddHediff(hediff);
				}
				BodyPartRecord matchingPartMiddleTail = pawn.RaceProps.body.AllParts.FirstOrDefault(part => part.def == item && part.customLabel == "kurin middle tail");
				if (matchingPartMiddleTail != null && matchingPartMiddleTail.customLabel == "kurin middle tail" && pawn.IsHashIntervalTick(CheckInterval)
					&& pawn.needs.mood.CurLevel <= pawn.mindState.mentalBreaker.BreakThresholdMinor)
				{
					Hediff hediff = HediffMaker.MakeHediff(this.hediff, pawn, matchingPartMiddleTail);
					pawn.health.AddHediff(hediff);
				}
				BodyPartRecord matchingPartRightTail = pawn.RaceProps.body.AllParts.FirstOrDefault(part => part.def == item && part.customLabel == "kurin right tail");
				if (matchingPartRightTail != null && matchingPartRightTail.customLabel == "kurin right tail" && pawn.IsHashIntervalTick(CheckInterval)
					&& pawn.needs.mood.CurLevel <= pawn.mindState.mentalBreaker.BreakThresholdMinor)
				{
					Hediff hediff = HediffMaker.MakeHediff(this.hediff, pawn, matchingPartRightTail);
					pawn.health.AddHediff(hediff);
				}
			}
		}
	}
}
