using System;
using System.Collections.Generic;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    /// <summary>
    /// A render node that plays the current animation line's frames over the game's ticks and
    /// picks a new line when one ends.
    /// </summary>
    public class PawnRenderNode_Animated : PawnRenderNode
    {
        public bool pawnDead;
        public PawnRenderNodeProperties_Animated.AnimationData currentAnimationLine;
        public int animationLength;
        private int lineStartTick;
        private int lineEndTick;

        public PawnRenderNode_Animated(Pawn pawn, PawnRenderNodeProperties props, PawnRenderTree tree) : base(pawn, props, tree)
        {
        }

        public new PawnRenderNodeProperties_Animated Props => (PawnRenderNodeProperties_Animated)props;

        /// <summary>
        /// The line playing now; once it has ended a new one is chosen.
        /// </summary>
        public PawnRenderNodeProperties_Animated.AnimationData CurrentLine
        {
            get
            {
                int now = Find.TickManager.TicksGame;
                if (currentAnimationLine == null || now >= lineEndTick)
                {
                    // Holds the line open while AnimationReset reads CurrentLine.
                    lineEndTick = int.MaxValue;
                    AnimationReset();
                    lineStartTick = now;
                    lineEndTick = now + animationLength;
                }
                return currentAnimationLine;
            }
        }

        /// <summary>
        /// Picks one of the pawn's lines at random and takes its length.
        /// </summary>
        protected virtual void AnimationReset()
        {
            pawnDead = tree.pawn.Dead;
            currentAnimationLine = AnimationLineFor(tree.pawn).RandomElement();
            animationLength = currentAnimationLine?.AnimationLength ?? 0;
        }

        protected virtual IEnumerable<PawnRenderNodeProperties_Animated.AnimationData> AnimationLineFor(Pawn pawn)
        {
            return Props.animationData;
        }

        /// <summary>
        /// The frame of the current line for the ticks it has played.
        /// </summary>
        public Graphic Graphic
        {
            get
            {
                var line = CurrentLine;
                if (line == null || line.texPaths.Count == 0) return null;
                int frame = Math.Min(line.texPaths.Count - 1, (Find.TickManager.TicksGame - lineStartTick) / Math.Max(1, line.ticksPerFrame));
                return GraphicDatabase.Get<Graphic_Multi>(line.texPaths[frame], ShaderFor(tree.pawn), Vector2.one, ColorFor(tree.pawn));
            }
        }
    }
}
