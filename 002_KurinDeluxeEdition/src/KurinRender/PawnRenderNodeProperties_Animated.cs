using System.Collections.Generic;
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    /// <summary>
    /// Props of an animated node: its animation lines and which pawn states may pick their own lines.
    /// </summary>
    public class PawnRenderNodeProperties_Animated : PawnRenderNodeProperties
    {
        public List<AnimationData> animationData = new List<AnimationData>();
        public bool usingSleepGraphics;
        public bool usingMoodGraphics;
        public bool usingEnragedGraphics;

        /// <summary>
        /// One animation line: its frames, each shown for ticksPerFrame ticks, and the draw data
        /// used while it plays.
        /// </summary>
        public class AnimationData
        {
            public int animationLineIndex;
            public bool sleepGraphics;
            public bool enragedGraphics;
            public bool lowMoodGraphics;
            public List<string> texPaths = new List<string>();
            public int ticksPerFrame = 1;
            public DrawData drawData;

            public int AnimationLength => texPaths.Count * ticksPerFrame;
        }
    }
}
