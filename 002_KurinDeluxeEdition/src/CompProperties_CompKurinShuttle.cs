/*
 * Def-side settings that bind CompKurinShuttle as the comp class and hold its optional impact
 * sound.
 */
using RimWorld;
using Verse;
using Verse.Sound;

namespace KurinDeluxeEdition
{
	public class CompProperties_CompKurinShuttle : CompProperties
	{
		public CompProperties_CompKurinShuttle()
		{
			this.compClass = typeof(CompKurinShuttle);
		}

		public SoundDef soundImpact;
	}
}
