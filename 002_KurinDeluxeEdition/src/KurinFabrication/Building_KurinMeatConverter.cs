/*
 * Turns raw meat into hare meat or beef, one unit of output for each unit of input. A tick counter
 * calls TickRare every 250 game ticks. Each call first sets the power draw. If the machine is
 * idle, empty, powered, fueled and working, it then pulls a meat stack from a hopper cell next to
 * it. Next it counts down printingTime, burning fuel as it goes. When the countdown is done it
 * places the output and resets. The shared fields printingTime and amount drive the load, busy and
 * empty states that the inspect text, the LEDs and the progress bar all read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using RimWorld;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication
{
	[StaticConstructorOnStartup]
	public class Building_KurinMeatConverter : Building
	{	
		/// <summary>
		/// Materials and size for the progress bar that DrawAt shows while a batch is running.
		/// </summary>
		private static readonly Material BarUnfilledMat = SolidColorMaterials.SimpleSolidColorMaterial(new Color(0.3f, 0.3f, 0.3f));
		private static readonly Vector2 BarSize = new Vector2(0.45f, 0.08f);
		private static readonly Color BarZeroProgressColor = Color.blue;
		/// <summary>
		/// Both end colors are blue, so the filled bar is blue at any progress value.
		/// </summary>
		private static readonly Color BarFinishedProgressColor = Color.blue;
		/// <summary>
		/// A batch takes timeToPrint game ticks. Each TickRare removes tickOffset from the
		/// countdown, so 6000 / 250 = 24 calls finish a batch.
		/// </summary>
		public int timeToPrint = 6000;
		public int tickOffset = 250;
		/// <summary>
		/// While not printing, the building draws this fraction of its rated power.
		/// </summary>
		public float powerConsumptionFactorIdle = 0.1f;
		/// <summary>
		/// printingTime counts down from timeToPrint toward 0, and amount is the number of meat
		/// units taken in. When printingTime is 0 or below and amount is above 0, the machine is
		/// ready to be emptied.
		/// </summary>
		public int printingTime = 0;
		public int amount = 0;
		/// <summary>
		/// Output defs are looked up by defName when the building object is created.
		/// </summary>
		public ThingDef productHareMeat = ThingDef.Named("Meat_Hare");
		public ThingDef productBeef = ThingDef.Named("Meat_Cow");
        /// <summary>
        /// Chooses which output def both Product and RemoveProduct use.
        /// </summary>
        public bool hareMeatMode = true;
        public ThingDef Product
        {
            get
            {
                if (hareMeatMode)
                {
                    return productHareMeat;
                }
                return productBeef;
            }
        }
        private Material barFilledCachedMat;
		private List<IntVec3> cachedAdjCellsCardinal;
		public CompPowerTrader compPowerTrader;
		public CompBreakdownable compBreakdownable;
		public CompRefuelable compRefuelable;
		public CompFlickable compFlickable;
		/// <summary>
		/// Offset from DrawPos at which each status LED is drawn.
		/// </summary>
		public Vector3 led = new Vector3(0.8f, 1f, 0.09375f);
	    private Material BarFilledMat
		{
			get
			{
				// The material is built once and then reused, so later changes in Progress do not
				// rebuild it.
				if (barFilledCachedMat == null)
				{
					barFilledCachedMat = SolidColorMaterials.SimpleSolidColorMaterial(Color.Lerp(BarZeroProgressColor, BarFinishedProgressColor, Progress));
				}
				return barFilledCachedMat;
			}
		}
		public float Progress
		{
			get
			{
				// printingTime runs from timeToPrint down to 0, so the value rises from 0 to 1.
				// For example, 4500 of 6000 ticks left gives t = 0.75, and Lerp(1, 0, 0.75) =
				// 0.25.
				return Mathf.Lerp(1f, 0f, (float)printingTime / timeToPrint);
			}
		}
		public bool CanLoadNow
		{
			get
			{
				// All three comps must exist, so a def without power, fuel or breakdown comps can
				// never load. amount == 0 stops a new stack from being added to a batch that has
				// not been emptied yet.
				return compPowerTrader != null && compPowerTrader.PowerOn && compRefuelable != null && compRefuelable.HasFuel && compBreakdownable != null && !compBreakdownable.BrokenDown && printingTime <= 0 && amount == 0 && WorkingNow;
			}
		}
		public bool CanEmptyNow
		{
			get
			{
				return printingTime <= 0 && amount > 0;
			}
		}
		public virtual bool WorkingNow
		{
			get
			{
				bool result;
				// The machine counts as working if its switch wants it on, it has power (or has no
				// power comp), and it is not broken down (or has no breakdown comp).
				if (FlickUtility.WantsToBeOn(this))
				{
					if (compPowerTrader != null)
					{
						if (compPowerTrader.PowerOn)
						{
							result = (compBreakdownable == null || !compBreakdownable.BrokenDown);
						}
						else
						{
							result = false;
						}
					}
					else
					{
						result = (compBreakdownable == null || !compBreakdownable.BrokenDown);
					}
				}
				else
				{
					result = false;
				}

				return result;
			}
		}
		public List<IntVec3> AdjCellsCardinalInBounds
		{
			get
			{
				// The adjacent in-bounds cells are computed on first use and kept for the life of
				// the object.
				if (cachedAdjCellsCardinal == null)
				{
					cachedAdjCellsCardinal = (from c in GenAdj.CellsAdjacentCardinal(this)
						where c.InBounds(Map)
						select c).ToList<IntVec3>();
				}
				return cachedAdjCellsCardinal;
			}
		}
		public override void ExposeData()
		{
			base.ExposeData();
			Scribe_Values.Look<int>(ref printingTime, "printingTime", 0, false);
			Scribe_Values.Look<int>(ref amount, "amount", 0, false);
            // If the key is missing when loading, the mode becomes beef (false), not the true set
            // by the field's initializer.
            Scribe_Values.Look<bool>(ref hareMeatMode, "hareMeatMode", false, false);
        }
        public override void SpawnSetup(Map map, bool respawningAfterLoad)
		{
			base.SpawnSetup(map, respawningAfterLoad);
			compPowerTrader = GetComp<CompPowerTrader>();
			compBreakdownable = GetComp<CompBreakdownable>();
			compRefuelable = GetComp<CompRefuelable>();
			compFlickable = GetComp<CompFlickable>();
		}
		public override void Tick()
		{
			base.Tick();
			// Normal tickers run TickRare every 250 game ticks here. This matches the 250 used in
			// the fuel math and in tickOffset.
			if (def.tickerType == TickerType.Normal && Find.TickManager.TicksGame % 250 == 0)
			{
				TickRare();
			}
		}
		public override void TickRare()
		{
			base.TickRare();
			AdjustPowerNeed();
			// The hoppers are scanned a second time to get the stack to insert. Because loading
			// comes first, the same call already takes the first step: printingTime goes from 6000
			// to 5750.
			if (CanLoadNow && CheckTheHoppers() != null)
			{
				InsertProduct(CheckTheHoppers());
			}
			if (WorkingNow)
			{
				if (printingTime > 0)
				{
					// If the fuel runs out mid-batch, the whole batch is thrown away, not paused.
					if (!compRefuelable.HasFuel)
					{
						amount = 0;
						printingTime = 0;
						Messages.Message("KurinMeatConverterFailedFuel".Translate(), this, MessageTypeDefOf.NegativeEvent);
						return;
					}
					printingTime -= tickOffset;
					// There are 240 calls in a 60000-tick day, so each call burns 1/240 of the
					// per-day consumption rate.
					compRefuelable.ConsumeFuel(compRefuelable.Props.fuelConsumptionRate / (60000f / 250f));
					return;
				}
				else
				{
					// After the countdown reaches 0, the next working call places the output.
					// CanLoadNow is false while amount is above 0, so loading cannot happen first.
					if (CanEmptyNow)
					{
						RemoveProduct();
						return;
					}
				}
			}
			else
			{
				// Losing power, breaking down or being switched off mid-batch throws away both the
				// input count and the progress.
				if (printingTime > 0)
				{
					amount = 0;
					printingTime = 0;
					Messages.Message("KurinMeatConverterFailed".Translate(), this, MessageTypeDefOf.NegativeEvent);
				}
			}
		}
		public static bool IsAcceptableMeat(Thing thing)
		{
			// Any meat is accepted except the two output meats and twisted meat, so the machine
			// never takes in its own product.
			return thing.def.IsMeat && thing.def.defName != "Meat_Hare" && thing.def.defName != "Meat_Cow" && thing.def.defName != "Meat_Twisted";
		}
		public virtual Thing CheckTheHoppers()
		{
			Thing result;
			if (!CanLoadNow)
			{
				result = null;
			}
			else
			{
				for (int i = 0; i < AdjCellsCardinalInBounds.Count; i++)
				{
					Thing flesh = null;
					Thing hopper = null;
					List<Thing> cellThings = AdjCellsCardinalInBounds[i].GetThingList(Map);
					// If a cell holds several matching stacks, the last one in the list is kept.
					// The hopper must be in that same cell.
					for (int j = 0; j < cellThings.Count; j++)
					{
						Thing thing = cellThings[j];
						if (IsAcceptableMeat(thing))
						{
							flesh = thing;
						}
						if (thing.def.defName == "Kurin_Fabricator_Hopper")
						{
							hopper = thing;
						}
					}
					// The first cardinal cell that has both meat and a hopper wins. Only that one
					// stack is taken on this call.
					if (flesh != null && hopper != null)
					{
						return flesh;
					}
				}
				result = null;
			}
			return result;
		}
		public void InsertProduct(Thing thing)
		{
			// amount is 0 beforehand (CanLoadNow requires it), so a stack of 35 gives amount 35
			// and later 35 units of output.
			amount += thing.stackCount;
			thing.Destroy(DestroyMode.Vanish);
			printingTime = timeToPrint;
		}

		public void RemoveProduct()
		{
			// The current mode picks the output def. The output is placed near the interaction
			// cell if the def has one, and otherwise near the building.
			if (hareMeatMode)
            {
                Thing thing = ThingMaker.MakeThing(productHareMeat, null);
			    thing.stackCount = amount;
			    if (def.hasInteractionCell)
			    {
			    	GenPlace.TryPlaceThing(thing, InteractionCell, Map, ThingPlaceMode.Near);
			    }
			    else
			    {
				    GenPlace.TryPlaceThing(thing, PositionHeld, Map, ThingPlaceMode.Near);
			    }
            }
		    else if (!hareMeatMode)
            {
                Thing thing = ThingMaker.MakeThing(productBeef, null);
                thing.stackCount = amount;
                if (def.hasInteractionCell)
                {
                    GenPlace.TryPlaceThing(thing, InteractionCell, Map, ThingPlaceMode.Near);
                }
                else
                {
                    GenPlace.TryPlaceThing(thing, PositionHeld, Map, ThingPlaceMode.Near);
                }

            }
			RemovePost();
		}
		/// <summary>
		/// Resets the state so CanLoadNow can become true again.
		/// </summary>
		public void RemovePost()
		{
			amount = 0;
			printingTime = 0;
		}
		public override string GetInspectString()
		{
			StringBuilder stringBuilder = new StringBuilder();
			stringBuilder.Append(base.GetInspectString());
			stringBuilder.AppendLine();
			// A missing flick comp counts as switched on. The line reads 100% while printing and
			// the idle factor (10%) otherwise, matching AdjustPowerNeed.
			if (compFlickable == null || (compFlickable != null && compFlickable.SwitchIsOn))
			{
				if (printingTime > 0)
				{
					stringBuilder.AppendLine("KurinFabricatorPowerStatus".Translate(((compPowerTrader.Props.PowerConsumption / compPowerTrader.Props.PowerConsumption)).ToStringPercent()));
				}
				else
				{
					stringBuilder.AppendLine("KurinFabricatorPowerStatus".Translate((compPowerTrader.Props.PowerConsumption / compPowerTrader.Props.PowerConsumption * powerConsumptionFactorIdle).ToStringPercent()));
				}
			}
			// Not loadable, not emptyable, but powered and fueled means a batch is running. This
			// same test picks the red LED and the bar in DrawAt.
			if (!CanEmptyNow && !CanLoadNow && compPowerTrader.PowerOn && compRefuelable.HasFuel)
			{
				stringBuilder.AppendLine("KurinMeatConverterStatus".Translate() + "KurinFabricatorStatusEnum2".Translate());
				stringBuilder.AppendLine("KurinFabricatorStatusProgress".Translate(Progress.ToStringPercent()));
			}
			else
			{
				if (CanLoadNow)
				{
					stringBuilder.AppendLine("KurinMeatConverterStatus".Translate() + "KurinFabricatorStatusEnum1".Translate());
				}
				else
				{
					if (CanEmptyNow)
					{
						stringBuilder.AppendLine("KurinMeatConverterStatus".Translate() + "KurinFabricatorStatusEnum3".Translate());
					}
				}
			}
			return stringBuilder.ToString().TrimEndNewlines();
		}
        public void CommandCompositeMode()
        {
            // The mode can only change while nothing is stored, so the batch in progress keeps the
            // output type it would get at the time it is emptied.
            if (amount > 0)
            {
                Messages.Message("KurinMeatConverterCannotChangeMode".Translate(def.LabelCap), MessageTypeDefOf.RejectInput, true);
            }
            else
            {
                hareMeatMode = !hareMeatMode;
            }
        }
        public override IEnumerable<Gizmo> GetGizmos()
        {
            using (IEnumerator<Gizmo> enumerator = base.GetGizmos().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Gizmo gizmo = enumerator.Current;
                    yield return gizmo;
                }
            }
            Command_Action modeCommand = new Command_Action();
            modeCommand.defaultLabel = "KurinMeatConverterMode".Translate();
            modeCommand.defaultDesc = "KurinFabricatorInfoCardDesc".Translate(ThingDef.Named(Product.defName).label.ToLower());
            // The small-meat icon means hare mode and the big-meat icon means beef mode.
            modeCommand.icon = hareMeatMode ? ContentFinder<Texture2D>.Get("Things/Item/Resource/MeatFoodRaw/Meat_Small/Meat_Small_c") : ContentFinder<Texture2D>.Get("Things/Item/Resource/MeatFoodRaw/Meat_Big/Meat_Big_c");
            modeCommand.action = CommandCompositeMode;
            yield return modeCommand;
            if (DebugSettings.ShowDevGizmos)
            {
                if (WorkingNow)
                {
                    Command_Action command_Action = new Command_Action();
                    command_Action.defaultLabel = "DEBUG: Finish printing";
                    // Calls RemoveProduct directly, which places the current amount right away and
                    // resets the countdown.
                    command_Action.action = delegate
                    {
                        RemoveProduct();
                    };
                    yield return command_Action;
                }
            }
            yield break;
        }
        public void AdjustPowerNeed()
		{
			// Power draw is full while printingTime is above 0, the idle fraction otherwise, and
			// zero when switched off. A missing flick comp counts as on.
			if (compFlickable == null || (compFlickable != null && compFlickable.SwitchIsOn))
			{
				if (printingTime > 0)
				{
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
		Graphic graphicOff = null;
		protected override void DrawAt(Vector3 drawLoc, bool flip = false)
		{
			base.DrawAt(drawLoc, flip);
			if (WorkingNow)
			{
				if (graphicOff == null)
				{
					// The glow overlay uses the def's texture path plus "_ON". It is built once
					// and drawn just above the base graphic while the machine is working.
					graphicOff = GraphicDatabase.Get(def.graphicData.graphicClass, def.graphicData.texPath + "_ON", ShaderDatabase.MoteGlow, def.graphicData.drawSize, DrawColor, DrawColorTwo);
				}
				graphicOff.Draw(DrawPos + new Vector3(0f, 0.01f, 0f), Rotation, this);
			}
			Quaternion quat = Rotation.AsQuat;
			if (compPowerTrader.PowerOn)
			{
				// LED colors: red with a progress bar while busy, yellow when ready to empty, blue
				// when ready to load.
				if (!CanEmptyNow && !CanLoadNow && compPowerTrader.PowerOn && compRefuelable.HasFuel)
				{
					KurinFabricator_LEDsUtility.DrawLED(DrawPos + led, quat, KurinFabricator_LEDsGraphics.redLED);
					Vector3 barCenter = DrawPos;
					barCenter.x += 0.21875f;
					// Raising y lifts the bar's draw layer above the building.
					barCenter.y++;
					barCenter.z += -0.21875f;
					GenDraw.DrawFillableBar(new GenDraw.FillableBarRequest
					{
						center = barCenter,
						size = BarSize,
						fillPercent = Progress,
						filledMat = BarFilledMat,
						unfilledMat = BarUnfilledMat,
						margin = 0.1f,
						rotation = Rot4.North
					});
				}
				if (CanEmptyNow)
				{
					KurinFabricator_LEDsUtility.DrawLED(DrawPos + led, quat, KurinFabricator_LEDsGraphics.yellowLED);
				}
				else
				{
					if (CanLoadNow)
					{
						KurinFabricator_LEDsUtility.DrawLED(DrawPos + led, quat, KurinFabricator_LEDsGraphics.blueLED);
					}
				}
			}
		}
	}
}
