/*
 * Hediff givers for Kurin-related pawns. Two of them act through OnHediffAdded: they remove
 * certain hediffs by defName as soon as those are added and return false. The other two act on an
 * interval: they add their hediff to the left and right eye parts. One does this while the pawn is
 * awake, the other while it is asleep. Eye parts are matched by def plus the custom labels "left
 * eye" and "right eye".
 */
using HarmonyLib;
using RimWorld;
using RimWorld.Planet;
using System.Linq;
using System.Runtime.InteropServices.ComTypes;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.HediffGiver_Kurin
{
	/// <summary>
	/// Removes food poisoning the moment it is added. Matching is by the exact defName string.
	/// </summary>
	public class HediffGiver_KimiriImmunity : HediffGiver
	{
		public override bool OnHediffAdded(Pawn pawn, Hediff hediff)
		{
			if (hediff.def.defName == "FoodPoisoning")
			{
				pawn.health.RemoveHediff(hediff);
				// Returning false after the removal tells the caller this giver did not keep the
				// hediff.
				return false;
			}
			return true;
		}
	}
	/// <summary>
	/// Adds its hediff to each labelled eye every 600 ticks per pawn while the pawn is awake.
	/// </summary>
	public class HediffGiver_KurinBlink : HediffGiver
    {
        public override void OnIntervalPassed(Pawn pawn, Hediff cause)
        {
            // Asleep pawns are rejected here before any part lookup.
            if (!pawn.Spawned || pawn.Dead || CaravanUtility.IsCaravanMember(pawn) || WorldPawnsUtility.IsWorldPawn(pawn) || cause != null || partsToAffect == null
                || !pawn.Awake())
            {
                return;
            }
            foreach (BodyPartDef item in partsToAffect)
            {
                BodyPartRecord matchingPartLEye = pawn.RaceProps.body.AllParts.FirstOrDefault(part => part.def == item && part.customLabel == "left eye");
                if (matchingPartLEye != null && matchingPartLEye.customLabel == "left eye" && pawn.IsHashIntervalTick(600)
                    && pawn.Awake())
                {
                    Hediff hediff = HediffMaker.MakeHediff(this.hediff, pawn, matchingPartLEye);
                    pawn.health.AddHediff(hediff);
                }
                BodyPartRecord matchingPartREye = pawn.RaceProps.body.AllParts.FirstOrDefault(part => part.def == item && part.customLabel == "right eye");
                if (matchingPartREye != null && matchingPartREye.customLabel == "right eye" && pawn.IsHashIntervalTick(600)
                    && pawn.Awake())
                {
                    Hediff hediff = HediffMaker.MakeHediff(this.hediff, pawn, matchingPartREye);
                    pawn.health.AddHediff(hediff);
                }
            }
        }
    }
    /// <summary>
    /// The sleeping counterpart of the blink giver. It runs every 1200 ticks per pawn and only when
    /// the pawn is not awake.
    /// </summary>
    public class HediffGiver_KurinSleep : HediffGiver
    {
        public int CheckInterval => 1200;
        public override void OnIntervalPassed(Pawn pawn, Hediff cause)
        {
            // Awake pawns return here.
            if (!pawn.Spawned || pawn.Dead || CaravanUtility.IsCaravanMember(pawn) || WorldPawnsUtility.IsWorldPawn(pawn) || cause != null || partsToAffect == null
                || pawn.Awake())
            {
                return;
            }
            foreach (BodyPartDef item in partsToAffect)
            {
                BodyPartRecord matchingPartLEye = pawn.RaceProps.body.AllParts.FirstOrDefault(part => part.def == item && part.customLabel == "left eye");
                if (matchingPartLEye != null && matchingPartLEye.customLabel == "left eye" && pawn.IsHashIntervalTick(CheckInterval)
                    && !pawn.Awake())
                {
                    Hediff hediff = HediffMaker.MakeHediff(this.hediff, pawn, matchingPartLEye);
                    pawn.health.AddHediff(hediff);
                }
                BodyPartRecord matchingPartREye = pawn.RaceProps.body.AllParts.FirstOrDefault(part => part.def == item && part.customLabel == "right eye");
                if (matchingPartREye != null && matchingPartREye.customLabel == "right eye" && pawn.IsHashIntervalTick(CheckInterval)
                    && !pawn.Awake())
                {
                    Hediff hediff = HediffMaker.MakeHediff(this.hediff, pawn, matchingPartREye);
                    pawn.health.AddHediff(hediff);
                }
            }
        }
    }
    /// <summary>
    /// Strips a fixed set of disease and age-related hediffs by exact defName as soon as any of
    /// them is added.
    /// </summary>
    public class HediffGiver_KurinImmunity : HediffGiver
    {
        public override bool OnHediffAdded(Pawn pawn, Hediff hediff)
        {
            // A def whose defName is not spelled exactly as listed here is not removed.
            if (hediff.def.defName == "GutWorms"
                || hediff.def.defName == "MuscleParasites"
                || hediff.def.defName == "SleepingSickness"
                || hediff.def.defName == "Carcinoma"
                || hediff.def.defName == "HeartAttack"
                || hediff.def.defName == "BadBack"
                || hediff.def.defName == "Frail"
                || hediff.def.defName == "Cataract"
                || hediff.def.defName == "Dementia"
                || hediff.def.defName == "Alzheimers"
                || hediff.def.defName == "Asthma"
                || hediff.def.defName == "HearingLoss"
                || hediff.def.defName == "HeartArteryBlockage")
            {
                pawn.health.RemoveHediff(hediff);
                return false;
            }
            return true;
        }
    }
}
