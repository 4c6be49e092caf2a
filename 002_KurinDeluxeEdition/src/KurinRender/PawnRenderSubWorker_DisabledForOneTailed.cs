/*
 * Hides the node for pawns whose backstories include the one with def name
 * Kurin_BackstoryChild_OneTailed; other pawns defer to the base check.
 */
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinRender
{
    public class PawnRenderSubWorker_DisabledForOneTailed : PawnRenderSubWorker
    {
        /// <summary>
        /// Searched by def name in the def database on every read, which happens on every draw
        /// check.
        /// </summary>
        public BackstoryDef OneTailedBackstory => DefDatabase<BackstoryDef>.AllDefsListForReading.Find(x => x.defName == "Kurin_BackstoryChild_OneTailed");

        public override bool CanDrawNowSub(PawnRenderNode node, PawnDrawParms parms)
        {
            if (parms.pawn.story.AllBackstories.Contains(OneTailedBackstory))
            {
                return false;
            }
            return base.CanDrawNowSub(node, parms);
        }
    }
}
