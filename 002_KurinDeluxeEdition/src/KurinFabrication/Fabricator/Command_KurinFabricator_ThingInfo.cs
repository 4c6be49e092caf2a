/*
 * Gives a button that shows the planned product's label and icon and opens its info card. It reads
 * the product through RemoveProduct, so the fabricator must have a product set when this command
 * is built or clicked.
 */
using System;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.Fabricator
{
	[StaticConstructorOnStartup]
	public class Command_KurinFabricator_ThingInfo: Command
	{
		public IKurinFabricator fabricator;
		public Command_KurinFabricator_ThingInfo(IKurinFabricator fabricator)
		{
			this.fabricator = fabricator;
			// Reading .def here needs a non-null product. The base fabricator only adds this
			// command when thingPrinted is set.
			Verse.ThingDef productPrinted = fabricator.RemoveProduct().def;
			defaultLabel = "KurinFabricatorInfoCard".Translate(productPrinted.LabelCap.ToLower());
			defaultDesc = "KurinFabricatorInfoCardDesc".Translate(productPrinted.LabelCap.ToLower());
			icon = ContentFinder<Texture2D>.Get(fabricator.ProductIcon(), true);
		}
		public override void ProcessInput(Event ev)
		{
			base.ProcessInput(ev);
			Find.WindowStack.Add(new Dialog_InfoCard(fabricator.RemoveProduct()));
		}
	}
}
