/*
 * Use effect that runs the base effect and then, when a sound is set, plays it once at the item's
 * cell on the map of the user.
 */
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace KurinDeluxeEdition
{
	public class CompUseKurinTool : CompUseEffect
	{
		public CompProperties_CompUseKurinTool Props
		{
			get
			{
				return (CompProperties_CompUseKurinTool)this.props;
			}
		}

		public override void DoEffect(Pawn usedBy)
		{
			base.DoEffect(usedBy);
			if (this.Props.sound != null)
			{
				this.Props.sound.PlayOneShot(new TargetInfo(this.parent.Position, usedBy.MapHeld, false));
			}
		}
	}
}
