// Stand-in for the host game (RimWorld), not the real thing: conversion targets, ritual role assignment, receiving
// interactions, and a humanlike pawn's right-click orders.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace RimWorld
{
    /// <summary>A humanlike pawn can be the target of a conversion.</summary>
    public class CompAbilityEffect_Convert : CompAbilityEffect
    {
        public override bool Valid(LocalTargetInfo target, bool throwMessages = false) => target.Pawn != null && target.Pawn.RaceProps.Humanlike;
    }

    public partial class PreceptDef
    {
        public AbilityDef sourceAbilityDef;
    }

    public partial class Precept_Ritual : Precept { }

    public partial class RitualRole { }

    public partial class RitualRoleAssignments
    {
        /// <summary>Why the pawn cannot take the role: a downed pawn cannot; null when it can.</summary>
        public static string PawnNotAssignableReason(Pawn p, RitualRole role, Precept_Ritual ritual, RitualRoleAssignments assignments, TargetInfo ritualTarget, out bool stillAddToPawnList)
        {
            stillAddToPawnList = false;
            return p.Downed ? "MessageRitualPawnDowned".Translate(p).Resolve() : null;
        }
    }

    public static class InteractionUtility
    {
        /// <summary>An awake pawn that is neither dead nor downed can be talked to.</summary>
        public static bool CanReceiveInteraction(Pawn pawn, InteractionDef interactionDef = null) => !pawn.Dead && !pawn.Downed && pawn.Awake();
    }

    public static class FloatMenuMakerMap
    {
        /// <summary>The orders for the clicked cell: force-wearing each piece of apparel lying there.</summary>
        public static void AddHumanlikeOrders(Vector3 clickPos, Pawn pawn, List<FloatMenuOption> opts)
        {
            foreach (var apparel in IntVec3.FromVector3(clickPos).GetThingList(pawn.Map).OfType<Apparel>().ToList())
                opts.Add(new FloatMenuOption("ForceWear".Translate(apparel.LabelShort, apparel), () => { apparel.DeSpawn(); pawn.apparel.Wear(apparel); }, MenuOptionPriority.High));
        }
    }
}
