/*
 * Plays the impact sound set in CompProperties_CompKurinShuttle once at the parent thing when it
 * spawns, but not when it respawns from a loaded save.
 */
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace KurinDeluxeEdition
{
	[StaticConstructorOnStartup]
	internal class CompKurinShuttle : ThingComp
	{
		public CompProperties_CompKurinShuttle Props
		{
			get
			{
				return this.props as CompProperties_CompKurinShuttle;
			}
		}

		public override void PostSpawnSetup(bool respawningAfterLoad)
		{
			if (!respawningAfterLoad && this.Props.soundImpact != null)
			{
				this.Props.soundImpact.PlayOneShot(this.parent);
			}
		}
	}
}
