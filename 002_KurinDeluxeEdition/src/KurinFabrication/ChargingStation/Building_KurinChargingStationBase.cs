/*
 * Runs a powered building that charges a chosen item by taking ingredient deliveries, burning them
 * off over time and then placing the finished item. Its work moves through the PrintingStage
 * values Idle, Filling, Working and Finished. The player's command drives the Idle and Filling
 * steps, while TickRare handles the rest: it leaves Filling once no ingredient requests remain,
 * counts Working time down in steps of tickOffset and places the product when Finished. Tick also
 * runs a charging sound and sets power draw from the stage, full while Working and reduced
 * otherwise.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using HarmonyLib;
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using RimWorld;
using Verse;
using Verse.AI;
using Verse.AI.Group;
using Verse.Sound;

namespace KurinDeluxeEdition.KurinFabrication.ChargingStation;

public class Building_KurinChargingStationBase : Building, IThingHolder, IStoreSettingsParent, IKurinCharger
{
	/// <summary>
	/// Holds delivered ingredients; it is saved with the building, dropped nearby on a non-vanish
	/// destroy, and consumed in portions while Working.
	/// </summary>
	public ThingOwner<Thing> ingredients = new ThingOwner<Thing>();

	/// <summary>
	/// Ticks assumed to pass between TickRare calls, matching the 250-tick interval Tick uses to
	/// call TickRare.
	/// </summary>
	public int tickOffset = 250;

	public int printingTicksLeft;

	public int nextResourceTick;

	public PrintingStage printingStage;

	public Thing thingPrinted;

	public StorageSettings storageSettings;

	public CompPowerTrader compPowerTrader;

	public CompFlickable compFlickable;

	public int productAmount = 1;

	public KurinFabricator_IngredientsUtility ingredientsUtility;

	/// <summary>
	/// Game ticks between ingredient consumption steps; with tickOffset 250, a step happens on
	/// every tenth rare tick.
	/// </summary>
	public int resourceTick = 2500;

	public int printingTime;

	/// <summary>
	/// Share of full consumption drawn when not Working, so a 400 W rating draws 40 W idle.
	/// </summary>
	public float powerConsumptionFactorIdle = 0.1f;

	private Sustainer sustainer;

	/// <summary>
	/// Fraction done, from printingTime 1000 and 250 ticks left giving 0.75; a printingTime of 0
	/// divides by zero.
	/// </summary>
	public float CraftingFinishedPercentage => ((float)printingTime - printingTicksLeft) / printingTime;

	public int CraftingTicks => printingTime;

	public bool StorageTabVisible => true;

	public void Notify_SettingsChanged()
	{
	}

	public void GetChildHolders(List<IThingHolder> outChildren)
	{
	}

	public ThingOwner GetDirectlyHeldThings()
	{
		return ingredients;
	}

	/// <summary>
	/// PostMake covers new buildings; this fills in storage settings for a loaded building that
	/// saved none.
	/// </summary>
	public override void SpawnSetup(Map map, bool respawningAfterLoad)
	{
		base.SpawnSetup(map, respawningAfterLoad);
		compPowerTrader = GetComp<CompPowerTrader>();
		compFlickable = GetComp<CompFlickable>();
		if (storageSettings == null)
		{
			storageSettings = new StorageSettings(this);
			if (def.building.defaultStorageSettings != null)
			{
				storageSettings.CopyFrom(def.building.defaultStorageSettings);
			}
		}
	}

	public override void PostMake()
	{
		base.PostMake();
		storageSettings = new StorageSettings(this);
		if (def.building.defaultStorageSettings != null)
		{
			storageSettings.CopyFrom(def.building.defaultStorageSettings);
		}
	}

	public override void ExposeData()
	{
		base.ExposeData();
		Scribe_Deep.Look(ref ingredients, "ingredients");
		Scribe_Values.Look(ref printingStage, "printingStage", PrintingStage.Idle);
		Scribe_Values.Look(ref printingTicksLeft, "printingTicksLeft", 0);
		Scribe_Values.Look(ref nextResourceTick, "nextResourceTick", 0);
		Scribe_Deep.Look(ref thingPrinted, "thingPrinted");
		Scribe_Deep.Look(ref storageSettings, "storageSettings");
		Scribe_Values.Look(ref printingTime, "printingTime", 0);
		Scribe_Values.Look(ref productAmount, "productAmount", 0);
	}

	public override void Destroy(DestroyMode mode = DestroyMode.Vanish)
	{
		// Vanish destruction keeps the held ingredients; every other mode drops them around the
		// building.
		if (mode != DestroyMode.Vanish)
		{
			ingredients.TryDropAll(base.PositionHeld, base.MapHeld, ThingPlaceMode.Near);
		}
		base.Destroy(mode);
	}

	public override IEnumerable<Gizmo> GetGizmos()
	{
		List<Gizmo> gizmos = new List<Gizmo>(base.GetGizmos());
		// The charging command is hidden only in the Finished stage, which lasts until TickRare
		// places the product.
		if (printingStage != PrintingStage.Finished)
		{
			gizmos.Insert(0, new Command_KurinChargingStation_Charging(this));
		}
		// The debug shortcut only jumps to Finished; the product still comes out on the next rare
		// tick.
		if (DebugSettings.ShowDevGizmos && thingPrinted != null)
		{
			gizmos.Insert(0, new Command_Action
			{
				defaultLabel = "DEBUG: Finish printing",
				action = delegate
				{
					printingStage = PrintingStage.Finished;
				}
			});
		}
		return gizmos;
	}

	/// <summary>
	/// True only while Filling with nothing left to request, where a null request list counts as
	/// none left.
	/// </summary>
	public virtual bool ReadyToCraft()
	{
		IEnumerable<KurinFabricator_RequestUtility> pendingRequests = ingredientsUtility.PendingRequests();
		bool noRequestsLeft = pendingRequests == null;
		if (pendingRequests != null && pendingRequests.Count() == 0)
		{
			noRequestsLeft = true;
		}
		return printingStage == PrintingStage.Filling && noRequestsLeft;
	}

	public virtual void StartProcessing()
	{
		printingStage = PrintingStage.Filling;
	}

	public virtual void StartPrinting()
	{
		printingTicksLeft = CraftingTicks;
		nextResourceTick = resourceTick;
		printingStage = PrintingStage.Working;
	}

	public virtual void StopProcessing()
	{
		printingStage = PrintingStage.Idle;
		if (thingPrinted != null)
		{
			thingPrinted.Destroy();
		}
		thingPrinted = null;
	}

	/// <summary>
	/// Used for a cancel while Working. A charged battery in progress is swapped for a discharged
	/// one at the interaction cell, so the item is not lost.
	/// </summary>
	public virtual void CancelProcessing()
	{
		printingStage = PrintingStage.Idle;
		if (thingPrinted?.def.defName == "Kurin_Battery")
		{
			GenSpawn.Spawn(ThingMaker.MakeThing(ThingDef.Named("Kurin_Discharged_Battery")), InteractionCell, base.Map);
		}
		if (thingPrinted != null)
		{
			thingPrinted.Destroy();
		}
		thingPrinted = null;
	}

	public virtual void FinishAction()
	{
	}

	public override string GetInspectString()
	{
		// A building held inside some other holder shows only the base text.
		if (base.ParentHolder != null && !(base.ParentHolder is Map))
		{
			return base.GetInspectString();
		}
		StringBuilder stringBuilder = new StringBuilder(base.GetInspectString());
		stringBuilder.AppendLine();
		// The power line is left out only when the Vehicle Framework mod is found by both id and
		// name.
		if (!ModsConfig.IsActive("SmashPhil.VehicleFramework") || !ModLister.HasActiveModWithName("Vehicle Framework"))
		{
			if (compFlickable == null || (compFlickable != null && compFlickable.SwitchIsOn))
			{
				if (printingStage == PrintingStage.Working)
				{
					stringBuilder.AppendLine("KurinFabricatorPowerStatus".Translate((compPowerTrader.Props.PowerConsumption /
					                                                                 compPowerTrader.Props.PowerConsumption)
						.ToStringPercent()));
				}
				else
				{
					stringBuilder.AppendLine("KurinFabricatorPowerStatus".Translate((compPowerTrader.Props.PowerConsumption /
					                                                                 compPowerTrader.Props.PowerConsumption *
					                                                                 powerConsumptionFactorIdle)
						.ToStringPercent()));
				}
			}
		}

		// The stage's enum number picks the translation key, so stage value 2 reads the key
		// KurinChargerStatusEnum2.
		stringBuilder.AppendLine("KurinFabricatorStatus".Translate(("KurinChargerStatusEnum" +
		                                                            ((int)printingStage).ToString()).Translate()));
		if (printingStage == PrintingStage.Working)
		{
			stringBuilder.AppendLine("KurinChargerStatusProgress".Translate(CraftingFinishedPercentage
				.ToStringPercent()));
		}

		if (printingStage == PrintingStage.Filling)
		{
			bool hasAllIngredients = true;
			// Lists each ingredient still short, as amount needed minus amount stored, such as 5
			// required and 2 stored giving 3.
			foreach (KurinFabricator_RequestUtility ingredient in ingredientsUtility.ingredients)
			{
				int storedCount = ingredients.TotalStackCountOfDef(ingredient.thingDef);
				if (storedCount < ingredient.amount)
				{
					stringBuilder.Append("KurinFabricatorNeed".Translate(ingredient.amount - storedCount,
						ingredient.thingDef.LabelCap.ToLower()) + "\n");
					hasAllIngredients = false;
				}
			}

			if (!hasAllIngredients)
			{
				stringBuilder.AppendLine();
			}
		}

		return stringBuilder.ToString().TrimEndNewlines();
	}

	public override void Tick()
	{
		base.Tick();
		ExtraWorkAction();
		// Buildings with a Normal ticker get TickRare here every 250 ticks; Rare-ticked buildings
		// get it from the game directly.
		if (def.tickerType == TickerType.Normal && Find.TickManager.TicksGame % 250 == 0)
		{
			TickRare();
		}
	}

	public override void TickRare()
	{
		base.TickRare();
		if (!ModsConfig.IsActive("SmashPhil.VehicleFramework") || !ModLister.HasActiveModWithName("Vehicle Framework"))
		{
			AdjustPowerNeed();
		}

		// With the switch off, the stage machine stalls, though the power need set above still
		// updates.
		if (compFlickable == null || compFlickable.SwitchIsOn)
		{
			switch (printingStage)
			{
				case PrintingStage.Filling:
				{
					IEnumerable<KurinFabricator_RequestUtility> pendingRequests = ingredientsUtility.PendingRequests();
					bool noRequestsLeft = pendingRequests == null;
					if (pendingRequests != null && pendingRequests.Count() == 0)
					{
						noRequestsLeft = true;
					}

					// Work starts by itself once deliveries cover every request, so the player
					// needs no second command.
					if (noRequestsLeft)
					{
						StartPrinting();
					}

					break;
				}
				case PrintingStage.Working:
				{
					// Without power, neither ingredient use nor the countdown moves, so an outage
					// only pauses the job.
					if (compPowerTrader.PowerOn)
					{
						// nextResourceTick counts game ticks in steps of tickOffset.
						nextResourceTick -= tickOffset;
						if (nextResourceTick <= 0)
						{
							nextResourceTick = resourceTick;
							foreach (KurinFabricator_RequestUtility ingredient in ingredientsUtility.ingredients)
							{
								if (ingredients.Any((Thing thing) => thing.def == ingredient.thingDef))
								{
									Thing ingredientThing = ingredients.First((Thing thing) => thing.def == ingredient.thingDef);
									if (ingredientThing != null)
									{
										// Each step burns the amount spread over the steps that
										// fit in the crafting time, rounded up and capped by the
										// stack. For amount 10, CraftingTicks 10000 and
										// resourceTick 2500 there are 4 steps, so ceil(2.5) gives
										// 3 per step.
										int count = Math.Min(
											(int)Math.Ceiling(ingredient.amount /
											                  ((float)CraftingTicks / resourceTick)), ingredientThing.stackCount);
										ingredients.Take(ingredientThing, count).Destroy();
									}
								}
							}
						}

						// Each powered rare tick lowers the remaining time by tickOffset. Once it
						// reaches zero or less, the next rare tick sets Finished.
						if (printingTicksLeft > 0)
						{
							printingTicksLeft = printingTicksLeft-- - tickOffset;
						}
						else
						{
							printingStage = PrintingStage.Finished;
						}
					}

					break;
				}
				case PrintingStage.Finished:
				{
					// With no thingPrinted, the building stays in Finished and nothing is placed.
					if (thingPrinted != null)
					{
						Thing thing = thingPrinted;
						// A productAmount of zero or less keeps the item's own stack count.
						if (productAmount > 0)
						{
							thing.stackCount = productAmount;
						}

						if (def.hasInteractionCell)
						{
							GenPlace.TryPlaceThing(thing, InteractionCell, base.Map, ThingPlaceMode.Near);
						}
						else
						{
							GenPlace.TryPlaceThing(thing, base.PositionHeld, base.Map, ThingPlaceMode.Near);
						}

						if (ModSettings_Kurin.Instance.kurinFabricatorPrintMessage)
						{
							Messages.Message("KurinChargerThingCharged".Translate(thing.def.label), this, KurinDefOf.Kurin_ChargerThingCharged, historical: false);
						}

						// Any leftover ingredients are destroyed rather than returned once the
						// product is out.
						ingredients.ClearAndDestroyContents();
						thingPrinted = null;
						printingStage = PrintingStage.Idle;
						FinishAction();
					}

					break;
				}
			}
		}
	}


	/// <summary>
	/// Runs every tick. The sound sustainer must be maintained each tick (MaintenanceType.PerTick),
	/// and it is ended when power is lost or the stage leaves Working.
	/// </summary>
	public void ExtraWorkAction()
	{
		if (!compPowerTrader.PowerOn && sustainer != null && !sustainer.Ended)
		{
			sustainer.End();
		}

		if (printingStage == PrintingStage.Working)
		{
			// A stopped sound is restarted at most once every 100 ticks, and only while powered.
			if (compPowerTrader.PowerOn && Current.Game.tickManager.TicksGame % 100 == 0 &&
			    (sustainer == null || sustainer.Ended))
			{
				SoundDef named = SoundDef.Named("Kurin_Sound_Charging_Station");
				if (named is { sustain: true })
				{
					SoundInfo info = SoundInfo.InMap(this, MaintenanceType.PerTick);
					sustainer = named.TrySpawnSustainer(info);
				}
			}

			if (sustainer != null && !sustainer.Ended)
			{
				sustainer.Maintain();
			}
		}
		else if ((sustainer != null) && !sustainer.Ended)
		{
			sustainer.End();
		}
	}


	/// <summary>
	/// A negative PowerOutput is consumption; a switched-off building draws nothing.
	/// </summary>
	public void AdjustPowerNeed()
	{
		if (compFlickable == null || (compFlickable != null && compFlickable.SwitchIsOn))
		{
			if (printingStage == PrintingStage.Working)
			{
                compPowerTrader.PowerOutput = -compPowerTrader.Props.PowerConsumption;
			}
			else
			{
				compPowerTrader.PowerOutput = -compPowerTrader.Props.PowerConsumption *
				                              powerConsumptionFactorIdle;
			}
		}
		else
		{
			compPowerTrader.PowerOutput = 0f;
		}
	}

	public StorageSettings GetStoreSettings()
	{
		return storageSettings;
	}

	public StorageSettings GetParentStoreSettings()
	{
		return def.building.fixedStorageSettings;
	}

	/// <summary>
	/// Returns the current item without clearing thingPrinted.
	/// </summary>
	public Thing RemoveProduct()
	{
		return thingPrinted;
	}

	public PrintingStage KurinFabricatorStatus()
	{
		return printingStage;
	}
}
