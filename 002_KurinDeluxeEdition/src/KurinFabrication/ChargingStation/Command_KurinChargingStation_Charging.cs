/*
 * Provides one player button for any IKurinCharger, whose label and action depend on the charger's
 * stage. From Idle it starts filling, from Working it cancels, and from any other stage it stops.
 * The label and icon are fixed when the command is built, which happens each time the gizmos are
 * collected.
 */
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.ChargingStation;

[StaticConstructorOnStartup]
public class Command_KurinChargingStation_Charging : Command
{
	public IKurinCharger fabricator;

	public Command_KurinChargingStation_Charging(IKurinCharger fabricator)
	{
		this.fabricator = fabricator;
		if (fabricator.KurinFabricatorStatus() == PrintingStage.Idle)
		{
			defaultLabel = "KurinChargerChoose".Translate();
			defaultDesc = "KurinChargerChooseDesc".Translate();
			icon = ContentFinder<Texture2D>.Get("UI/Commands/LoadTransporter");
			return;
		}

		// No label or icon is set for Finished, a stage in which the charging station does not
		// offer this command.
		if (fabricator.KurinFabricatorStatus() == PrintingStage.Working ||
		    fabricator.KurinFabricatorStatus() == PrintingStage.Filling)
		{
			defaultLabel = "DesignatorCancel".Translate();
			defaultDesc = "CommandCancelLoadDesc".Translate();
			icon = ContentFinder<Texture2D>.Get("UI/Designators/Cancel");
		}
	}

	public override void ProcessInput(Event ev)
	{
		base.ProcessInput(ev);
		if (fabricator.KurinFabricatorStatus() == PrintingStage.Idle)
		{
			fabricator.StartProcessing();
		}
		else if (fabricator.KurinFabricatorStatus() == PrintingStage.Working)
		{
			fabricator.CancelProcessing();
		}
		else
		{
			// Reached for Filling, where StopProcessing clears the job without the battery swap
			// that CancelProcessing does.
			fabricator.StopProcessing();
		}
	}
}
