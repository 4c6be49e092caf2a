/*
 * Gives a fabricator one button that starts filling when the fabricator is Idle and stops it in
 * any other stage. The label and icon are chosen from the stage when the command is created, and
 * the stage is checked again when the button is clicked.
 */
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.Fabricator
{
	[StaticConstructorOnStartup]
	public class Command_KurinFabricator_Printing : Command
	{
		public IKurinFabricator fabricator;
		public Command_KurinFabricator_Printing(IKurinFabricator fabricator)
		{
			this.fabricator = fabricator;
			if (fabricator.KurinFabricatorStatus() == PrintingStage.Idle)
			{
				defaultLabel = "KurinFabricatorChoose".Translate();
				defaultDesc = "KurinFabricatorChooseDesc".Translate();
				icon = ContentFinder<Texture2D>.Get("UI/Commands/LoadTransporter", true);
			}
			else
			{
				// A Finished fabricator gets no label or icon. The base fabricator does not create
				// this command in that stage.
				if (fabricator.KurinFabricatorStatus() == PrintingStage.Working || fabricator.KurinFabricatorStatus() == PrintingStage.Filling)
				{
					defaultLabel = "KurinFabricatorStop".Translate();
					defaultDesc = "KurinFabricatorStopDesc".Translate();
					icon = ContentFinder<Texture2D>.Get("UI/Designators/Cancel", true);
				}
			}
		}
		public override void ProcessInput(Event ev)
		{
			base.ProcessInput(ev);
			// Any stage other than Idle goes to StopProcessing, which drops the ingredients.
			if (fabricator.KurinFabricatorStatus() == PrintingStage.Idle)
			{
				fabricator.StartProcessing();
				return;
			}
			fabricator.StopProcessing();
		}
	}
}
