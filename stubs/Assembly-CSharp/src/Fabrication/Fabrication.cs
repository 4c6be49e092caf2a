// Stand-in for the host game (Verse/RimWorld), not the real thing: what the fabricators, the meat converter and the body devourer call.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public partial struct TaggedString
    {
        public TaggedString ToLower() => new TaggedString(RawText.ToLower());
    }

    public static partial class GenText
    {
        public static string TrimEndNewlines(this string s) => s.TrimEnd('\r', '\n');
    }

    public partial struct Rot4
    {
        public Quaternion AsQuat => Quaternion.AngleAxis(AsAngle, Vector3.up);
    }

    public abstract partial class ThingOwner
    {
        /// <summary>Takes count of the thing out of the container.</summary>
        public Thing Take(Thing thing, int count)
        {
            if (count >= thing.stackCount) { Remove(thing); return thing; }
            return thing.SplitOff(count);
        }

        public bool TryDropAll(IntVec3 dropLoc, Map map, ThingPlaceMode mode, Action<Thing, int> placeAction, Predicate<IntVec3> nearPlaceValidator, bool forbid = true)
        {
            var ok = true;
            foreach (var t in this.ToList()) { Remove(t); ok &= GenPlace.TryPlaceThing(t, dropLoc, map, mode, placeAction, nearPlaceValidator); }
            return ok;
        }
    }

    public partial class Game
    {
        public Storyteller storyteller = new Storyteller();
        public ResearchManager researchManager = new ResearchManager();
        public Map FindMap(int tile) => maps.FirstOrDefault(m => m.Tile == tile);
    }

    public static partial class Find
    {
        public static ResearchManager ResearchManager => Current.Game?.researchManager;
    }

    public partial class ResearchProjectDef
    {
        public float baseCost = 100f;
        public bool IsFinished => Find.ResearchManager.GetProgress(this) >= baseCost;
    }

    public partial class SoundDef
    {
        public bool sustain;
    }

    public partial class HediffSet
    {
        /// <summary>The share of the part that is there: the whole of it while it is among the parts not missing.</summary>
        public float GetCoverageOfNotMissingNaturalParts(BodyPartRecord part) => GetNotMissingParts().Contains(part) ? 1f : 0f;
    }

    public partial class Corpse
    {
        /// <summary>Drops what the dead pawn wore and carried next to the corpse.</summary>
        public void Strip()
        {
            var pawn = InnerPawn;
            foreach (var apparel in pawn.apparel?.WornApparel.ToList() ?? new List<Apparel>())
            {
                pawn.apparel.Remove(apparel);
                GenPlace.TryPlaceThing(apparel, PositionHeld, MapHeld, ThingPlaceMode.Near);
            }
            pawn.inventory?.innerContainer.TryDropAll(PositionHeld, MapHeld, ThingPlaceMode.Near);
        }
    }

    public class Dialog_InfoCard : Window
    {
        public Thing thing;
        public Dialog_InfoCard(Thing thing) { this.thing = thing; }
    }

    public static partial class GenDraw
    {
        public struct FillableBarRequest
        {
            public Vector3 center;
            public Vector2 size;
            public float fillPercent;
            public Material filledMat, unfilledMat;
            public float margin;
            public Rot4 rotation;
        }

        /// <summary>
        /// Draws nothing in this stub, unlike the game, where DrawFillableBar draws the filled and
        /// unfilled parts of the bar at the request's centre, size and rotation.
        /// </summary>
        public static void DrawFillableBar(FillableBarRequest r) { }
    }
}

namespace RimWorld
{
    using Verse;

    public partial class CompProperties_Power
    {
        public float PowerConsumption => basePowerConsumption;
    }

    public class Storyteller
    {
        public Difficulty difficulty = new Difficulty();
    }

    public class Difficulty
    {
        public float butcherYieldFactor = 1f;
    }

    /// <summary>Research progress of the game, by project.</summary>
    public class ResearchManager
    {
        private readonly Dictionary<ResearchProjectDef, float> progress = new Dictionary<ResearchProjectDef, float>();
        public float GetProgress(ResearchProjectDef proj) => progress.TryGetValue(proj, out var p) ? p : 0f;
        /// <summary>
        /// This stub only sets the stored progress to baseCost; the game's FinishProject also runs
        /// the project's completion effects, such as its letter.
        /// </summary>
        public void FinishProject(ResearchProjectDef proj) => progress[proj] = proj.baseCost;
    }

    public static class FlickUtility
    {
        /// <summary>Whether the thing's switch is meant to be on (what a pawn would flick it to).</summary>
        public static bool WantsToBeOn(this Thing t)
        {
            var flick = t.TryGetComp<CompFlickable>();
            return flick == null || (flick.WantsFlick() ? !flick.SwitchIsOn : flick.SwitchIsOn);
        }
    }

    public enum RotStage { Fresh, Rotting, Dessicated }

    public partial class CompProperties_Rottable : CompProperties
    {
        public float daysToRotStart = 2f;
        public float daysToDessicated = 999f;
        public CompProperties_Rottable() { compClass = typeof(CompRottable); }
    }

    /// <summary>The rot stage follows the ticks of rot progress.</summary>
    public partial class CompRottable : ThingComp
    {
        public float rotProgress;
        public CompProperties_Rottable PropsRot => (CompProperties_Rottable)props;
        public RotStage Stage => rotProgress < PropsRot.daysToRotStart * GenDate.TicksPerDay ? RotStage.Fresh
            : rotProgress < PropsRot.daysToDessicated * GenDate.TicksPerDay ? RotStage.Rotting : RotStage.Dessicated;
        public override void PostExposeData() => Scribe_Values.Look(ref rotProgress, "rotProg");
    }

    public static class RottableUtility
    {
        public static RotStage GetRotStage(this Thing t) => t.TryGetComp<CompRottable>()?.Stage ?? RotStage.Fresh;
    }

    [DefOf]
    public static partial class ThingCategoryDefOf
    {
        public static ThingCategoryDef CorpsesAnimal;
        public static ThingCategoryDef CorpsesHumanlike;
    }

}

namespace Verse.AI
{
    /// <summary>Carries job.count of target A into the container of target B (a thing holder).</summary>
    public class JobDriver_HaulToContainer : JobDriver
    {
        public override bool TryMakePreToilReservations(bool errorOnFailed) => pawn.Reserve(job.targetA, job) && pawn.Reserve(job.targetB, job);

        /// <summary>
        /// This stub yields four toils and sets no fail conditions; the game's driver ends the job
        /// when a target is destroyed, null or forbidden.
        /// </summary>
        protected override IEnumerable<Toil> MakeNewToils()
        {
            yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.ClosestTouch);
            yield return Toils_Haul.StartCarryThing(TargetIndex.A);
            yield return Toils_Goto.GotoThing(TargetIndex.B, PathEndMode.Touch);
            yield return Toils_General.Do(() =>
            {
                var carried = pawn.carryTracker.CarriedThing;
                var container = ((IThingHolder)job.targetB.Thing).GetDirectlyHeldThings();
                pawn.carryTracker.innerContainer.TryTransferToContainer(carried, container, carried.stackCount);
            });
        }
    }
}
