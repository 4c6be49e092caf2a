/*
 * Def-side use-effect settings that bind CompUseKurinTool as the comp class and hold the optional
 * sound it plays.
 */
using RimWorld;
using Verse;
using Verse.Sound;

namespace KurinDeluxeEdition
{
	public class CompProperties_CompUseKurinTool : CompProperties_UseEffect
	{
		public CompProperties_CompUseKurinTool()
		{
			this.compClass = typeof(CompUseKurinTool);
		}

		public SoundDef sound;
	}
}
