/*
 * Acts as a base fabricator that moves through the PrintingStage values in a cycle. A command
 * moves it from Idle to Filling. Haulers then fill the ingredient container under the storage
 * settings until ingredientsUtility reports no pending requests. TickRare then starts the Working
 * countdown, which uses up ingredients in slices while powered. In the Finished stage, the thing
 * in thingPrinted is placed, the leftover ingredients are destroyed, and the stage goes back to
 * Idle. StopProcessing can stop a cycle at any point and drops the ingredients.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.Fabricator
{
	public class Building_KurinFabricatorBase : Building, IThingHolder, IStoreSettingsParent, IKurinFabricator
	{
		/// <summary>
		/// Holds the delivered ingredients. GetDirectlyHeldThings exposes it, and it is saved as a
		/// deep object.
		/// </summary>
		public ThingOwner<Thing> ingredients = new ThingOwner<Thing>();
		public int tickOffset = 250;
		public PrintingStage printingStage;
		public Thing thingPrinted;
		public StorageSettings storageSettings;
		public int printingTicksLeft = 0;
		/// <summary>
		/// Counts down in steps of tickOffset. Each time it reaches 0, one slice of each ingredient
		/// is used up.
		/// </summary>
		public int nextResourceTick = 0;
		/// <summary>
		/// Sets the stack size of the placed product. A value of 0 or below leaves the product's
		/// own stackCount unchanged.
		/// </summary>
		public int productAmount = 1;
		public int resourceTick = 2500;
		public CompPowerTrader compPowerTrader;
		public CompFlickable compFlickable;
		public float powerConsumptionFactorIdle = 0.1f;
		public int printingTime = 0;
		public KurinFabricator_IngredientsUtility ingredientsUtility;
		public float CraftingFinishedPercentage
		{
			get
			{
				// Example: printingTime 10000 with 7500 ticks left gives 2500 / 10000 = 0.25.
				return (float)(printingTime - printingTicksLeft) / printingTime;
			}
		}
		public int CraftingTicks
		{
			get
			{
				return printingTime;
			}
		}
		public bool StorageTabVisible
		{
			get
			{
				return true;
			}
		}
		public string productIcon;
		public void Notify_SettingsChanged()
		{
		}
		public void GetChildHolders(List<IThingHolder> outChildren)
		{
		}
		/// <summary>
		/// The container is returned as is, so callers act on the live ingredient list.
		/// </summary>
		public ThingOwner GetDirectlyHeldThings()
		{
			return ingredients;
		}
		public override void SpawnSetup(Map map, bool respawningAfterLoad)
		{
			base.SpawnSetup(map, respawningAfterLoad);
			compPowerTrader = GetComp<CompPowerTrader>();
			compFlickable = GetComp<CompFlickable>();
			// Settings are only created when none exist yet, so settings made by PostMake or
			// loaded from a save are kept.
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
			// A newly made fabricator starts from the def's default storage settings, if the def
			// has any.
			storageSettings = new StorageSettings(this);
			if (def.building.defaultStorageSettings != null)
			{
				storageSettings.CopyFrom(def.building.defaultStorageSettings);
			}
		}
		public override void ExposeData()
		{
			base.ExposeData();
			Scribe_Deep.Look<ThingOwner<Thing>>(ref ingredients, "ingredients", Array.Empty<object>());
			Scribe_Values.Look<PrintingStage>(ref printingStage, "printingStage", PrintingStage.Idle, false);
			Scribe_Values.Look<int>(ref printingTicksLeft, "printingTicksLeft", 0, false);
			Scribe_Values.Look<int>(ref nextResourceTick, "nextResourceTick", 0, false);
			Scribe_Deep.Look<Thing>(ref thingPrinted, "thingPrinted", Array.Empty<object>());
			Scribe_Deep.Look<StorageSettings>(ref storageSettings, "storageSettings", Array.Empty<object>());
			Scribe_Values.Look<int>(ref printingTime, "printingTime", 0, false);
			// Saves written without productAmount load it as 0, which keeps the product's own
			// stack size.
			Scribe_Values.Look<int>(ref productAmount, "productAmount", 0, false);
		}
		public override void Destroy(DestroyMode mode = DestroyMode.Vanish)
		{
			// Every destroy mode except Vanish drops the held ingredients near the building first.
			if (mode != DestroyMode.Vanish)
			{
				ingredients.TryDropAll(base.PositionHeld, base.MapHeld, ThingPlaceMode.Near, null, null, true);
			}
			base.Destroy(mode);
		}
		public override IEnumerable<Gizmo> GetGizmos()
		{
			// Each Insert(0) goes to the front, so the final order is the debug command, then the
			// printing command, then the info command, then the base gizmos.
			List<Gizmo> gizmos = new List<Gizmo>(base.GetGizmos());
			if (thingPrinted != null)
			{
				gizmos.Insert(0, new Command_KurinFabricator_ThingInfo(this));
			}
			if (printingStage != PrintingStage.Finished)
			{
				gizmos.Insert(0, new Command_KurinFabricator_Printing(this));
			}
			if (DebugSettings.ShowDevGizmos)
			{
				if (thingPrinted != null)
				{
					gizmos.Insert(0, new Command_Action
					{
						defaultLabel = "DEBUG: Finish printing",
						action = delegate ()
						{
							printingStage = PrintingStage.Finished;
							return;
						}
					});
				}
			}
			return gizmos;
		}
		public virtual bool ReadyToCraft()
		{
			IEnumerable<KurinFabricator_RequestUtility> pendingRequests = ingredientsUtility.PendingRequests();
			// A null request list counts the same as an empty one. The non-short-circuit &
			// evaluates both sides.
			bool noRequestsLeft = pendingRequests == null;
			if (pendingRequests != null && pendingRequests.Count() == 0)
			{
				noRequestsLeft = true;
			}
			return printingStage == PrintingStage.Filling & noRequestsLeft;
		}
		public virtual void StartProcessing()
		{
			printingStage = PrintingStage.Filling;
		}
		public virtual void StartPrinting()
		{
			// Starts the countdown from printingTime and schedules the first ingredient
			// consumption resourceTick game ticks away.
			printingTicksLeft = CraftingTicks;
			nextResourceTick = resourceTick;
			printingStage = PrintingStage.Working;
		}
		public virtual void StopProcessing()
		{
			// Stopping from any stage destroys the planned product and drops every stored
			// ingredient at the interaction cell.
			printingStage = PrintingStage.Idle;
			if (thingPrinted != null)
			{
				thingPrinted.Destroy(DestroyMode.Vanish);
			}
			thingPrinted = null;
			ingredients.TryDropAll(InteractionCell, base.Map, ThingPlaceMode.Near, null, null, true);
		}
		/// <summary>
		/// Does nothing here. It is called after each finished product is placed.
		/// </summary>
		public virtual void FinishAction()
		{
		}
		public override string GetInspectString()
		{
			// When held inside anything other than a map, only the base text is shown.
			if (base.ParentHolder != null && !(base.ParentHolder is Map))
			{
				return base.GetInspectString();
			}
			StringBuilder stringBuilder = new StringBuilder(base.GetInspectString());
			stringBuilder.AppendLine();
			if (compFlickable == null || (compFlickable != null && compFlickable.SwitchIsOn))
			{
				if (printingStage == PrintingStage.Working)
				{
					stringBuilder.AppendLine("KurinFabricatorPowerStatus".Translate((compPowerTrader.Props.PowerConsumption / compPowerTrader.Props.PowerConsumption).ToStringPercent()));
				}
				else
				{
					stringBuilder.AppendLine("KurinFabricatorPowerStatus".Translate((compPowerTrader.Props.PowerConsumption / compPowerTrader.Props.PowerConsumption * powerConsumptionFactorIdle).ToStringPercent()));
				}
			}
			// The status key is built from the stage's number, so Idle through Finished map to
			// keys ending in 0 to 3.
			stringBuilder.AppendLine("KurinFabricatorStatus".Translate(("KurinFabricatorStatusEnum" + (int)printingStage).Translate()));
			if (printingStage == PrintingStage.Working)
			{
				stringBuilder.AppendLine("KurinFabricatorStatusProgress".Translate(CraftingFinishedPercentage.ToStringPercent()));
			}
			if (printingStage == PrintingStage.Filling)
			{
				bool hasAllIngredients = true;
				foreach (KurinFabricator_RequestUtility ingredient in ingredientsUtility.ingredients)
				{
					// Lists only the ingredients that are short. For example, 30 stored of 50
					// needed shows a need of 20.
					int storedCount = ingredients.TotalStackCountOfDef(ingredient.thingDef);
					if (storedCount < ingredient.amount)
					{
						stringBuilder.Append("KurinFabricatorNeed".Translate(ingredient.amount - storedCount, ingredient.thingDef.LabelCap) + "\n");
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
			// Normal tickers call TickRare every 250 game ticks. This matches tickOffset, so the
			// counters are in game ticks.
			if (def.tickerType == TickerType.Normal && Find.TickManager.TicksGame % 250 == 0)
			{
				TickRare();
			}
		}
		public override void TickRare()
		{
			base.TickRare();
			AdjustPowerNeed();
			// While switched off, no stage moves forward. Power is still set above.
			if (compFlickable == null || (compFlickable != null && compFlickable.SwitchIsOn))
			{
				switch (printingStage)
				{
					case PrintingStage.Filling:
						{
							IEnumerable<KurinFabricator_RequestUtility> pendingRequests = ingredientsUtility.PendingRequests();
							// Moves to Working as soon as nothing is pending, the same test as
							// ReadyToCraft.
							bool noRequestsLeft = pendingRequests == null;
							if (pendingRequests != null)
							{
								if (pendingRequests.Count() == 0)
								{
									noRequestsLeft = true;
								}
							}
							if (noRequestsLeft)
							{
								StartPrinting();
							}
							break;
						}
					case PrintingStage.Working:
						// Without power, neither the countdown nor the ingredient use moves
						// forward.
						if (compPowerTrader.PowerOn)
						{
							// Counts game ticks in steps of tickOffset, so the first consumption
							// comes after resourceTick game ticks.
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
											// Each slice is the needed amount divided by the
											// number of slices, rounded up and capped at the stack
											// size. For 50 units, 10000 crafting ticks and a
											// resourceTick of 2500, there are 4 slices of
											// ceil(12.5) = 13 each.
											int count = Math.Min((int)Math.Ceiling(ingredient.amount / ((float)CraftingTicks / resourceTick)), ingredientThing.stackCount);
											ingredients.Take(ingredientThing, count).Destroy(DestroyMode.Vanish);
										}
									}
								}
							}
							// The stage becomes Finished on the call after the counter reaches 0,
							// and the product is placed on the call after that.
							if (printingTicksLeft > 0)
							{
								printingTicksLeft -= tickOffset;
							}
							else
							{
								printingStage = PrintingStage.Finished;
							}
						}
						break;
					case PrintingStage.Finished:
						// With no thingPrinted, the stage stays Finished and nothing is placed.
						if (thingPrinted != null)
						{
							Thing thingSpawned = thingPrinted;
							if (productAmount > 0)
							{
								thingSpawned.stackCount = productAmount;
							}
							if (def.hasInteractionCell)
							{
								GenPlace.TryPlaceThing(thingSpawned, InteractionCell, Map, ThingPlaceMode.Near);
							}
							else
							{
								GenPlace.TryPlaceThing(thingSpawned, PositionHeld, Map, ThingPlaceMode.Near);
							}
							if (ModSettings_Kurin.Instance.kurinFabricatorPrintMessage && def.defName == "Kurin_Fabricator_Advanced")
							{
								Messages.Message("KurinFabricatorThingPrinted".Translate(thingSpawned.def.label), this, KurinDefOf.Kurin_FabricatorThingPrinted, false);
							}
							// Ingredients not yet used up by the slices are destroyed, not
							// returned.
							ingredients.ClearAndDestroyContents(DestroyMode.Vanish);
							thingPrinted = null;
							printingStage = PrintingStage.Idle;
							FinishAction();
						}
						break;
					default:
						break;
				}
			}
		}
		public void AdjustPowerNeed()
		{
			if (compFlickable == null || (compFlickable != null && compFlickable.SwitchIsOn))
			{
				if (printingStage == PrintingStage.Working)
				{
					// Uses the same rule as the inspect text: full draw while Working, the idle
					// fraction otherwise, and zero when switched off.
					compPowerTrader.PowerOutput = 0f - compPowerTrader.Props.PowerConsumption;
				}
				else
				{
					compPowerTrader.PowerOutput = 0f - compPowerTrader.Props.PowerConsumption * powerConsumptionFactorIdle;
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
			// The def's fixed settings act as the parent limit for the storage settings the player
			// can edit.
			return def.building.fixedStorageSettings;
		}
		public Thing RemoveProduct()
		{
			// Returns thingPrinted without clearing it. The info command reads the product from
			// it.
			return thingPrinted;
		}
		public PrintingStage KurinFabricatorStatus()
		{
			return printingStage;
		}
		public virtual string ProductIcon()
		{
			return productIcon;
		}
	}
}
