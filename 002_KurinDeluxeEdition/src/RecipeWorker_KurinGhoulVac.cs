/*
 * Surgery recipe that turns a mutant pawn back into a normal one. AvailableOnNow offers it only
 * for mutant pawns. ApplyOnPawn reverts the mutation, resets looks and genes through RestoreBody,
 * may raise the pawn's faction goodwill, may add one random lasting condition, and then adds
 * resurrection sickness.
 */
using UnityEngine;
using Verse;
using RimWorld;
using System.Collections.Generic;

namespace KurinDeluxeEdition;

public class RecipeWorker_KurinGhoulVac : RecipeWorker
{
    public override bool AvailableOnNow(Thing thing, BodyPartRecord part = null)
    {
        if (thing is not Pawn pawn)
            return false;

        if (!pawn.IsMutant)
            return false;

        return base.AvailableOnNow(thing, part);
    }

    public override void ApplyOnPawn(Pawn pawn, BodyPartRecord part, Pawn billDoer, List<Thing> ingredients, Bill bill)
    {
        if (pawn.IsMutant)
        {
            pawn.mutant.Revert(isUnnatural: false);
            pawn.mutant = null;
            RestoreBody(pawn);

            // The +35 goodwill goes only to a visible, undefeated, non-player faction that isn't a
            // permanent enemy; factionless pawns give none.
            if (pawn.Faction != null && pawn.Faction != Faction.OfPlayer && !pawn.Faction.def.permanentEnemy && !pawn.Faction.defeated && !pawn.Faction.Hidden)
                pawn.Faction.TryAffectGoodwillWith(Faction.OfPlayer, 35, canSendMessage: true, canSendHostilityLetter: false, KurinDefOf.Kurin_CuredGhoulism);

            BodyPartRecord brain = pawn.health.hediffSet.GetBrain();

            // The chances are chained, so at most one condition applies. Savant comes first at 24%
            // and needs a brain. Otherwise Scaria has 0.76×0.24 ≈ 18%. Otherwise blood rot has
            // 0.76×0.76×0.24 ≈ 14% when Royalty is active. That leaves about 44% with none.
            if (Rand.Chance(0.24f) && brain != null)
            {
                Hediff hediff = HediffMaker.MakeHediff(HediffDef.Named("TraumaSavant"), pawn, brain);
                // Each condition is skipped if adding it would kill the pawn.
                if (!pawn.health.WouldDieAfterAddingHediff(hediff))
                    pawn.health.AddHediff(hediff);
            }
            else if (Rand.Chance(0.24f))
            {
                Hediff hediff = HediffMaker.MakeHediff(HediffDef.Named("Scaria"), pawn);
                if (!pawn.health.WouldDieAfterAddingHediff(hediff))
                    pawn.health.AddHediff(hediff);
            }
            else if (Rand.Chance(0.24f) && ModLister.HasActiveModWithName("Royalty"))
            {
                Hediff hediff = HediffMaker.MakeHediff(HediffDef.Named("BloodRot"), pawn);
                if (!pawn.health.WouldDieAfterAddingHediff(hediff))
                    pawn.health.AddHediff(hediff);
            }

            Hediff resurrectionSickness = HediffMaker.MakeHediff(HediffDefOf.ResurrectionSickness, pawn);
            // The message and the flash appear only when the sickness can be added without killing
            // the pawn.
            if (!pawn.health.WouldDieAfterAddingHediff(resurrectionSickness))
            {
                pawn.health.AddHediff(resurrectionSickness);
                Messages.Message("MessagePawnResurrected".Translate(pawn), pawn, MessageTypeDefOf.PositiveEvent);
                MoteMaker.MakeAttachedOverlay(pawn, ThingDefOf.Mote_ResurrectFlash, Vector3.zero);
            }
        }
    }

    /// <summary>
    /// Resets a pawn's looks and genes by race def name. Races other than Human, Kurin and Kimiri
    /// are left untouched, and a pawn with no gender keeps its head type.
    /// </summary>
    public void RestoreBody(Pawn pawn)
    {
        switch (pawn.def.defName)
        {
            case "Human":
                pawn.story.hairDef = HairDefOf.Bald;

                // A skin colour already overridden is kept; otherwise the melanin gene's base
                // colour becomes the override.
                if (!pawn.story.SkinColorOverriden)
                {
                    pawn.story.skinColorOverride = pawn.genes.GetMelaninGene().skinColorBase;
                }

                pawn.story.HairColor = (Color)pawn.genes.GetHairColorGene().hairColorOverride;
                pawn.style.BodyTattoo = null;
                pawn.style.FaceTattoo = null;

                if (pawn.gender == Gender.Female)
                {
                    pawn.story.headType = KurinDefOf.Female_AverageNormal;
                }
                else if (pawn.gender == Gender.Male)
                {
                    pawn.story.headType = KurinDefOf.Male_AverageNormal;
                }

                // Genes are reset last, after the hair and skin colours have been read from the
                // old gene set.
                pawn.genes.Reset();
                break;
            case "Kurin":
                if (pawn.gender == Gender.Female)
                {
                    pawn.story.headType = KurinDefOf.Kurin_Head_Female;
                }
                else if (pawn.gender == Gender.Male)
                {
                    pawn.story.headType = KurinDefOf.Kurin_Head_Male;
                }

                pawn.genes.Reset();
                break;
            // Kimiri gets the same Kurin head types as Kurin.
            case "Kimiri":
                if (pawn.gender == Gender.Female)
                {
                    pawn.story.headType = KurinDefOf.Kurin_Head_Female;
                }
                else if (pawn.gender == Gender.Male)
                {
                    pawn.story.headType = KurinDefOf.Kurin_Head_Male;
                }

                pawn.genes.Reset();
                break;
        }
    }
}
