/*
 * Chooses which of a node's animation lines plays, by the pawn's state, each time the animation
 * resets. Props.animationData is split by its sleep, enraged and low-mood flags into four groups,
 * and a TryGet method picks a random line from each group. The Get properties wrap these as
 * nullable results, and the index properties as an index with 0 as the fallback. AnimationReset
 * tests the pawn's state in a fixed priority, assigns the chosen line, then refreshes
 * animationLength from it.
 */
using System.Collections.Generic;
using HarmonyLib;
using LudeonTK;
using RimWorld;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    public class PawnRenderNode_Animated_KurinStuff : PawnRenderNode_Animated
    {
        /// <summary>
        /// The pawn passed to the constructor, kept for the state checks in AnimationReset.
        /// </summary>
        public Pawn actor;

        public PawnRenderNode_Animated_KurinStuff(Pawn pawn, PawnRenderNodeProperties props, PawnRenderTree tree) : base(pawn, props, tree)
        {
            this.actor = pawn;
        }

        /// <summary>
        /// Returns the animationLineIndex of a random normal line, or 0 when none exists; the other
        /// three index properties follow the same pattern for their groups.
        /// </summary>
        public int NormalAnimationLineIndex
        {
            get
            {
                int result = 0;
                if (this.TryGetNormalAnimationLine(out PawnRenderNodeProperties_Animated.AnimationData line))
                {
                    result = line.animationLineIndex;
                }

                return result;
            }
        }

        public int SleepAnimationLineIndex
        {
            get
            {
                int result = 0;
                if (this.TryGetSleepAnimationLine(out PawnRenderNodeProperties_Animated.AnimationData line))
                {
                    result = line.animationLineIndex;
                }

                return result;
            }
        }

        public int EnragedAnimationLineIndex
        {
            get
            {
                int result = 0;
                if (this.TryGetEnragedAnimationLine(out PawnRenderNodeProperties_Animated.AnimationData line))
                {
                    result = line.animationLineIndex;
                }

                return result;
            }
        }

        public int LowMoodAnimationLineIndex
        {
            get
            {
                int result = 0;
                if (this.TryGetLowMoodAnimationLine(out PawnRenderNodeProperties_Animated.AnimationData line))
                {
                    result = line.animationLineIndex;
                }

                return result;
            }
        }

        /// <summary>
        /// Each read re-filters and re-rolls, so two reads may return different lines of the same
        /// group; null means the group is empty. The other Get properties behave alike.
        /// </summary>
        public PawnRenderNodeProperties_Animated.AnimationData GetNormalAnimationLine
        {
            get
            {
                if (TryGetNormalAnimationLine(out PawnRenderNodeProperties_Animated.AnimationData line))
                {
                    return line;
                }

                return null;
            }
        }

        public PawnRenderNodeProperties_Animated.AnimationData GetSleepAnimationLine
        {
            get
            {
                if (TryGetSleepAnimationLine(out PawnRenderNodeProperties_Animated.AnimationData line))
                {
                    return line;
                }

                return null;
            }
        }

        public PawnRenderNodeProperties_Animated.AnimationData GetEnragedAnimationLine
        {
            get
            {
                if (TryGetEnragedAnimationLine(out PawnRenderNodeProperties_Animated.AnimationData line))
                {
                    return line;
                }

                return null;
            }
        }

        public PawnRenderNodeProperties_Animated.AnimationData GetLowMoodAnimationLine
        {
            get
            {
                if (TryGetLowMoodAnimationLine(out PawnRenderNodeProperties_Animated.AnimationData line))
                {
                    return line;
                }

                return null;
            }
        }

        public bool TryGetNormalAnimationLine(out PawnRenderNodeProperties_Animated.AnimationData line)
        {
            // A normal line has none of the three flags set; the other selectors test a single
            // flag each, so a line with several flags can belong to more than one of those groups.
            return this.Props.animationData.FindAll((PawnRenderNodeProperties_Animated.AnimationData a) => !a.sleepGraphics && !a.enragedGraphics && !a.lowMoodGraphics).TryRandomElement(out line);
        }

        public bool TryGetSleepAnimationLine(out PawnRenderNodeProperties_Animated.AnimationData line)
        {
            return this.Props.animationData.FindAll((PawnRenderNodeProperties_Animated.AnimationData a) => a.sleepGraphics).TryRandomElement(out line);
        }

        public bool TryGetEnragedAnimationLine(out PawnRenderNodeProperties_Animated.AnimationData line)
        {
            return this.Props.animationData.FindAll((PawnRenderNodeProperties_Animated.AnimationData a) => a.enragedGraphics).TryRandomElement(out line);
        }

        public bool TryGetLowMoodAnimationLine(out PawnRenderNodeProperties_Animated.AnimationData line)
        {
            return this.Props.animationData.FindAll((PawnRenderNodeProperties_Animated.AnimationData a) => a.lowMoodGraphics).TryRandomElement(out line);
        }


        protected override void AnimationReset()
        {
            base.AnimationReset();
            // Dead pawns keep whatever line the base reset chose.
            if (pawnDead) return;

            // Sleep takes priority over every other state when the node uses sleep graphics.
            if (this.Props.usingSleepGraphics && KurinRender_Utility.IsPawnEepy(actor))
            {
                // The null check and the assignment each roll separately, so the assigned line may
                // differ from the tested one. When the getter is null the group is empty,
                // SleepAnimationLineIndex is also 0, and the fallback is animationData[0];
                // animationData must therefore hold at least one entry.
                if (GetSleepAnimationLine != null)
                {
                    currentAnimationLine = GetSleepAnimationLine;
                }
                else currentAnimationLine = Props.animationData[SleepAnimationLineIndex];
            }
            else if (this.Props.usingMoodGraphics && !KurinRender_Utility.IsPawnEepy(actor) && !KurinRender_Utility.IsPawnInMentalState(actor) && !KurinRender_Utility.IsPawnInPain(actor) && KurinRender_Utility.IsPawnInLowMood(actor))
            {
                // Reached only when usingMoodGraphics is set and the pawn is awake, not in a
                // mental state, not in pain and in low mood; if the mood flag is off, a low-mood
                // pawn falls through to the checks below.
                if (GetLowMoodAnimationLine != null)
                {
                    currentAnimationLine = GetLowMoodAnimationLine;
                }
                else currentAnimationLine = Props.animationData[LowMoodAnimationLineIndex];
            }
            else if(this.Props.usingEnragedGraphics && !KurinRender_Utility.IsPawnEepy(actor) && (KurinRender_Utility.IsPawnInMentalState(actor) || KurinRender_Utility.IsPawnInPain(actor)))
            {
                // Pain or a mental state selects this group for an awake pawn, provided enraged
                // graphics are enabled.
                if (GetEnragedAnimationLine != null)
                {
                    currentAnimationLine = GetEnragedAnimationLine;
                }
                else currentAnimationLine = Props.animationData[EnragedAnimationLineIndex];
            }
            else 
            {
                // Default when no state branch applies, including when a state holds but its
                // graphics flag is off.
                if (GetNormalAnimationLine != null)
                {
                    currentAnimationLine = GetNormalAnimationLine;
                }
                else currentAnimationLine = Props.animationData[NormalAnimationLineIndex];
            }
            // Runs after every branch so the length follows the newly assigned line.
            animationLength = CurrentLine.AnimationLength;
        }

        /// <summary>
        /// Hands the base class every line, unfiltered by state.
        /// </summary>
        protected override IEnumerable<PawnRenderNodeProperties_Animated.AnimationData> AnimationLineFor(Pawn pawn)
        {
            return Props.animationData;
        }
    }
}
