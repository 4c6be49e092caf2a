/*
 * Turns fresh corpses found beside a hopper into stacks of meat and leather over time, drawing
 * power and fuel as it goes. Every 250 ticks TickRare sets the power draw, pulls one corpse from
 * an adjacent hopper cell when the machine is idle and empty, then counts printingTime down while
 * burning fuel. When the count reaches zero, the stored meat and leather amounts are spawned and
 * the state is reset. If fuel runs out, or WorkingNow turns false mid-run, the load is discarded.
 * The fields printingTime, amount, amountLeather, meatProduct and leatherProduct are shared by
 * ticking, the inspect panel, drawing and the gizmos, and ExposeData saves them.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.AI;

namespace KurinDeluxeEdition.KurinFabrication
{
    [StaticConstructorOnStartup]
    public class Building_KurinBodyDevourer : Building
    {
        /// <summary>
        /// Base processing time for a body of size 1.0. InsertProduct scales it by body size, so a
        /// size 2 body needs 4800.
        /// </summary>
        public int timeToPrint = 2400;

        /// <summary>
        /// Amount subtracted from printingTime on each TickRare, so a 2400 run ends after 10 rare
        /// ticks (2400 → 2150 → … → -100).
        /// </summary>
        public int tickOffset = 250;

        /// <summary>
        /// Remaining processing time. A value above zero means a load is in progress; zero or below
        /// means idle or finished.
        /// </summary>
        public int printingTime;

        /// <summary>
        /// Meat count to output. A nonzero value blocks loading (CanLoadNow) and mode switching
        /// until RemoveProduct resets it.
        /// </summary>
        public int amount;

        public int amountLeather;

        /// <summary>
        /// Share of full power drawn while idle, used both by AdjustPowerNeed and by the percentage
        /// shown in the inspect string.
        /// </summary>
        public float powerConsumptionFactorIdle = 0.1f;

        /// <summary>
        /// True selects animal corpses in CheckTheHoppers, false selects humanlike corpses. The
        /// value is saved with a default of true.
        /// </summary>
        public bool animalDevoureringMode = true;

        /// <summary>
        /// Offset from DrawPos at which the status LED is drawn.
        /// </summary>
        public Vector3 led = new Vector3(0.8f, 1f, 0.09375f);

        private static readonly Material BarUnfilledMat =
            SolidColorMaterials.SimpleSolidColorMaterial(new Color(0.3f, 0.3f, 0.3f));

        private static readonly Vector2 BarSize = new Vector2(0.45f, 0.08f);

        private static readonly Color BarZeroProgressColor = Color.blue;

        private static readonly Color BarFinishedProgressColor = Color.blue;

        private Material barFilledCachedMat;

        private List<IntVec3> cachedAdjCellsCardinal;

        public CompPowerTrader compPowerTrader;

        public CompBreakdownable compBreakdownable;

        public CompRefuelable compRefuelable;

        public CompFlickable compFlickable;

        private Graphic graphicOff;

        public ThingDef meatProduct;

        public ThingDef leatherProduct;

        /// <summary>
        /// The material is built on first access from the Progress value at that moment and then
        /// reused. Both end colors are blue, so the color does not change.
        /// </summary>
        private Material BarFilledMat
        {
            get
            {
                if (barFilledCachedMat == null)
                {
                    barFilledCachedMat =
                        SolidColorMaterials.SimpleSolidColorMaterial(Color.Lerp(BarZeroProgressColor,
                            BarFinishedProgressColor, Progress));
                }

                return barFilledCachedMat;
            }
        }

        /// <summary>
        /// Mathf.Lerp clamps its fraction to 0–1, so progress is 1 - printingTime/timeToPrint, held
        /// at 0 while printingTime exceeds timeToPrint. Example: a size 2 body starts at 4800 and
        /// shows 0% until it drops below 2400.
        /// </summary>
        public float Progress => Mathf.Lerp(1f, 0f, printingTime / (float)timeToPrint);

        /// <summary>
        /// True only when all three comps exist and allow running, no run is in progress, and no
        /// output is waiting (amount == 0).
        /// </summary>
        public bool CanLoadNow
        {
            get
            {
                if (compPowerTrader != null
                    && compPowerTrader.PowerOn
                    && compRefuelable != null
                    && compRefuelable.HasFuel
                    && compBreakdownable != null
                    && !compBreakdownable.BrokenDown
                    && printingTime <= 0
                    && amount == 0
                    && WorkingNow)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// A finished run whose output has not been spawned yet.
        /// </summary>
        public bool CanEmptyNow => printingTime <= 0 && amount > 0;

        /// <summary>
        /// A missing power or breakdown comp does not block this, unlike CanLoadNow, which requires
        /// both comps to exist.
        /// </summary>
        public virtual bool WorkingNow
        {
            get
            {
                if (this.WantsToBeOn())
                {
                    if (compPowerTrader == null || compPowerTrader.PowerOn)
                    {
                        if (compBreakdownable == null || compBreakdownable.BrokenDown != true)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        /// <summary>
        /// Filled once with the in-bounds cardinal neighbours for the current Map and then reused.
        /// </summary>
        public List<IntVec3> AdjCellsCardinalInBounds
        {
            get
            {
                if (cachedAdjCellsCardinal == null)
                {
                    cachedAdjCellsCardinal = (from c in GenAdj.CellsAdjacentCardinal(this)
                        where c.InBounds(Map)
                        select c).ToList();
                }

                return cachedAdjCellsCardinal;
            }
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref printingTime, "printingTime");
            Scribe_Values.Look(ref amount, "amount");
            Scribe_Values.Look(ref amountLeather, "amountLeather");
            Scribe_Values.Look(ref animalDevoureringMode, "animalDevoureringMode", true);
            Scribe_Defs.Look(ref meatProduct, "meatProduct");
            Scribe_Defs.Look(ref leatherProduct, "leatherProduct");
        }

        /// <summary>
        /// Comps are looked up here, so the comp fields stay null until the building has spawned.
        /// </summary>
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
            // Drives TickRare every 250 game ticks for buildings that tick normally.
            if (def.tickerType == TickerType.Normal && Find.TickManager.TicksGame % 250 == 0)
            {
                TickRare();
            }
        }

        public override void TickRare()
        {
            base.TickRare();
            // Power draw is set before loading, so a load picked up on this tick draws full power
            // only from the next call.
            AdjustPowerNeed();
            // CheckTheHoppers repeats the CanLoadNow test. The pattern match also skips a null
            // result.
            if (CanLoadNow && CheckTheHoppers() is Corpse theMeat)
            {
                InsertProduct(theMeat);
            }

            if (WorkingNow)
            {
                if (printingTime > 0)
                {
                    // Running out of fuel mid-run discards the whole load, including the corpse
                    // already destroyed by InsertProduct.
                    if (!compRefuelable.HasFuel)
                    {
                        amount = 0;
                        amountLeather = 0;
                        printingTime = 0;
                        meatProduct = null;
                        leatherProduct = null;
                        Messages.Message("KurinMeatConverterFailedFuel".Translate(), this,
                            MessageTypeDefOf.NegativeEvent);
                        return;
                    }

                    // The result of the post-decrement is overwritten by the assignment, so the
                    // net change per call is minus tickOffset.
                    printingTime = printingTime-- - tickOffset;
                    // One 240th of the fuel rate is burned on each rare tick while the run is in
                    // progress.
                    compRefuelable.ConsumeFuel(compRefuelable.Props.fuelConsumptionRate / 240);
                }
                else if (printingTime <= 0 && meatProduct != null)
                {
                    RemoveProduct();
                }
            }
            else if (printingTime > 0)
            {
                amount = 0;
                amountLeather = 0;
                printingTime = 0;
                meatProduct = null;
                leatherProduct = null;
                Messages.Message("KurinMeatConverterFailed".Translate(), this, MessageTypeDefOf.NegativeEvent);
            }
        }

        /// <summary>
        /// Accepts only fresh, non-mutant, flesh animal corpses up to body size 2.5, excluding one
        /// named corpse def and one named corpse category.
        /// </summary>
        public static bool IsAcceptableAnimalBody(Thing thing)
        {
            if (thing is Corpse corpse
                && corpse.InnerPawn.BodySize <= 2.5f
                && !corpse.InnerPawn.IsMutant
                && corpse.InnerPawn.RaceProps.IsFlesh
                && corpse.GetRotStage() == RotStage.Fresh
                && thing.def.IsWithinCategory(ThingCategoryDefOf.CorpsesAnimal)
                && thing.def.defName != "Corpse_Lilin"
                && thing.def.FirstThingCategory.defName != "Kurin_SacredFoxes")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Humanlike version of the check, with the same size, freshness and flesh limits,
        /// excluding two named corpse defs.
        /// </summary>
        public static bool IsAcceptableHumanlikeBody(Thing thing)
        {
            if (thing is Corpse corpse
                && corpse.InnerPawn.BodySize <= 2.5f
                && !corpse.InnerPawn.IsMutant
                && corpse.InnerPawn.RaceProps.IsFlesh
                && corpse.GetRotStage() == RotStage.Fresh
                && thing.def.IsWithinCategory(ThingCategoryDefOf.CorpsesHumanlike)
                && thing.def.defName != "Corpse_Kurin"
                && thing.def.defName != "Corpse_Kimiri")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Scans the adjacent cells in order and returns the first cell's corpse that shares its
        /// cell with a thing of the hopper def. If a cell holds several acceptable corpses, the
        /// last one in its thing list wins.
        /// </summary>
        public virtual Corpse CheckTheHoppers()
        {
            if (!CanLoadNow)
            {
                return null;
            }

            for (var i = 0; i < AdjCellsCardinalInBounds.Count; i++)
            {
                Thing theBody = null;
                Thing theHopper = null;
                var thingList = AdjCellsCardinalInBounds[i].GetThingList(Map);
                for (var j = 0; j < thingList.Count; j++)
                {
                    var thing = thingList[j];
                    // The current mode decides which corpse test applies. A thing can match as a
                    // body and as the hopper independently.
                    if (animalDevoureringMode)
                    {
                        if (IsAcceptableAnimalBody(thing))
                        {
                            theBody = thing;
                        }
                    }
                    else if (!animalDevoureringMode && IsAcceptableHumanlikeBody(thing))
                    {
                        theBody = thing;
                    }

                    if (thing.def.defName == "Kurin_Fabricator_Hopper")
                    {
                        theHopper = thing;
                    }
                }

                if (theBody != null && theHopper != null)
                {
                    return (Corpse)theBody;
                }
            }

            return null;
        }

        /// <summary>
        /// Sets the output amounts and the run time, then consumes the corpse. Anything other than
        /// a fresh flesh corpse of size 2.5 or less leaves the state untouched.
        /// </summary>
        public void InsertProduct(Thing thing)
        {
            if (thing is Corpse corpse
                && corpse.GetRotStage() == RotStage.Fresh
                && corpse.InnerPawn.RaceProps.IsFlesh
                && corpse.InnerPawn.BodySize <= 2.5f)
            {
                meatProduct = corpse.InnerPawn.RaceProps.meatDef;
                // Fraction of the core body still present, so missing parts reduce every yield.
                var naturalParts =
                    corpse.InnerPawn.health.hediffSet.GetCoverageOfNotMissingNaturalParts(corpse.InnerPawn.RaceProps
                        .body.corePart);
                var bodySize = corpse.InnerPawn.BodySize;
                var butcherYieldFactor = Current.Game.storyteller.difficulty.butcherYieldFactor;
                // Example: size 1.0, full coverage and yield factor 1 gives ceil(140) = 140 meat
                // and a run of 2400.
                var amountMeat = (int)System.Math.Ceiling(140 * bodySize * naturalParts * butcherYieldFactor);

                amount = amountMeat;
                printingTime = (int)(timeToPrint * bodySize);

                // With no leather def, leatherProduct and amountLeather keep their current values,
                // which RemovePost left at null and 0.
                if (corpse.InnerPawn.RaceProps.leatherDef != null)
                {
                    leatherProduct = corpse.InnerPawn.RaceProps.leatherDef;

                    if (corpse.InnerPawn.RaceProps.intelligence == Intelligence.Humanlike)
                    {
                        // Humanlike example: size 1.0 gives ceil(75 × 0.85) = ceil(63.75) = 64
                        // leather.
                        var amountLeatherInt = (int)System.Math.Ceiling(75 * bodySize * naturalParts * butcherYieldFactor *
                                                                        .85f);
                        amountLeather = amountLeatherInt;
                    }
                    else if (corpse.InnerPawn.RaceProps.intelligence == Intelligence.Animal)
                    {
                        // Animal example: size 1.0 gives ceil(40 × 0.85) = 34 leather.
                        var amountLeatherInt = (int)System.Math.Ceiling(40 * bodySize * naturalParts * butcherYieldFactor *
                                                                        .85f);
                        amountLeather = amountLeatherInt;
                    }
                    else
                    {
                        // Any other intelligence, size 1.0: ceil(55 × 0.85) = ceil(46.75) = 47
                        // leather.
                        var amountLeatherInt = (int)System.Math.Ceiling(55 * bodySize * naturalParts * butcherYieldFactor *
                                                                        .85f);
                        amountLeather = amountLeatherInt;
                    }
                }

                // The corpse is stripped before it is destroyed, so its worn gear and items are
                // dropped.
                corpse.Strip();
                corpse.Destroy();
            }
        }

        /// <summary>
        /// Spawns the meat and leather stacks next to the interaction cell if the def has one,
        /// otherwise next to the building, then clears all run state.
        /// </summary>
        public void RemoveProduct()
        {
            if (meatProduct != null)
            {
                var meat = ThingMaker.MakeThing(meatProduct);
                meat.stackCount = amount;
                if (def.hasInteractionCell)
                {
                    GenPlace.TryPlaceThing(meat, InteractionCell, Map, ThingPlaceMode.Near);
                }
                else
                {
                    GenPlace.TryPlaceThing(meat, PositionHeld, Map, ThingPlaceMode.Near);
                }
            }

            if (leatherProduct != null)
            {
                var leather = ThingMaker.MakeThing(leatherProduct);
                leather.stackCount = amountLeather;
                if (def.hasInteractionCell)
                {
                    GenPlace.TryPlaceThing(leather, InteractionCell, Map, ThingPlaceMode.Near);
                }
                else
                {
                    GenPlace.TryPlaceThing(leather, PositionHeld, Map, ThingPlaceMode.Near);
                }
            }

            RemovePost();
        }

        public void RemovePost()
        {
            meatProduct = null;
            leatherProduct = null;
            amount = 0;
            amountLeather = 0;
            printingTime = 0;
        }

        public override string GetInspectString()
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append(base.GetInspectString());
            stringBuilder.AppendLine();

            // Full consumption divided by itself is 1, so the panel shows 100% while running and
            // powerConsumptionFactorIdle (10%) while idle.
            if (compFlickable == null || (compFlickable != null && compFlickable.SwitchIsOn))
            {
                if (printingTime > 0)
                {
                    stringBuilder.AppendLine("KurinFabricatorPowerStatus".Translate(
                        (compPowerTrader.Props.PowerConsumption / compPowerTrader.Props.PowerConsumption)
                        .ToStringPercent()));
                }
                else
                {
                    stringBuilder.AppendLine("KurinFabricatorPowerStatus".Translate(
                        (compPowerTrader.Props.PowerConsumption / compPowerTrader.Props.PowerConsumption *
                         powerConsumptionFactorIdle).ToStringPercent()));
                }
            }

            // Neither loadable nor ready to empty, but powered and fuelled, counts as in progress,
            // and the progress line is shown.
            if (!CanEmptyNow && !CanLoadNow && compPowerTrader.PowerOn && compRefuelable.HasFuel)
            {
                stringBuilder.AppendLine("KurinMeatConverterStatus".Translate() +
                                         "KurinFabricatorStatusEnum2".Translate());
                stringBuilder.AppendLine("KurinFabricatorStatusProgress".Translate(Progress.ToStringPercent()));
            }

            if (CanLoadNow)
            {
                stringBuilder.AppendLine("KurinMeatConverterStatus".Translate() +
                                         "KurinFabricatorStatusEnum1".Translate());
            }

            if (CanEmptyNow)
            {
                stringBuilder.AppendLine("KurinMeatConverterStatus".Translate() +
                                         "KurinFabricatorStatusEnum3".Translate());
            }

            return stringBuilder.ToString().TrimEndNewlines();
        }

        /// <summary>
        /// Switching is refused while amount is above zero, so a load or waiting output keeps the
        /// mode it was taken in.
        /// </summary>
        public void CommandCompositeMode()
        {
            if (amount > 0)
            {
                Messages.Message("KurinMeatConverterCannotChangeMode".Translate(def.LabelCap),
                    MessageTypeDefOf.RejectInput,
                    historical: true);
                return;
            }

            animalDevoureringMode = !animalDevoureringMode;
        }

        public override IEnumerable<Gizmo> GetGizmos()
        {
            foreach (var gizmo in base.GetGizmos())
            {
                yield return gizmo;
            }

            yield return new Command_Action
            {
                defaultLabel = "KurinMeatConverterMode".Translate(),
                defaultDesc = animalDevoureringMode ? "KurinBodyDevourerModeDesc".Translate("TargetAnimal".Translate()) : "KurinBodyDevourerModeDesc".Translate("TargetHuman".Translate()),
                icon = animalDevoureringMode ? ContentFinder<Texture2D>.Get("Things/Pawn/Animal/Chicken/Chicken_east") : ContentFinder<Texture2D>.Get("Kurin/UI/DevourHuman/Texture"),
                action = CommandCompositeMode
            };

            // The debug action spawns whatever amounts are currently stored and resets the run
            // immediately.
            if (DebugSettings.ShowDevGizmos)
            {
                if (WorkingNow)
                {
                    yield return new Command_Action
                    {
                        defaultLabel = "DEBUG: Finish printing",
                        action = delegate
                        {
                            RemoveProduct();
                        }
                    };
                }
            }
        }
        
        /// <summary>
        /// A negative PowerOutput means consumption: full draw while a run is in progress, 10% when
        /// idle, none when switched off.
        /// </summary>
        public void AdjustPowerNeed()
        {
            if (compFlickable == null || (compFlickable != null && compFlickable.SwitchIsOn))
            {
                if (printingTime > 0)
                {
                    compPowerTrader.PowerOutput = 0f - compPowerTrader.Props.PowerConsumption;
                }
                else
                {
                    compPowerTrader.PowerOutput = 0f - compPowerTrader.Props.PowerConsumption *
                        powerConsumptionFactorIdle;
                }
            }
            else
            {
                compPowerTrader.PowerOutput = 0f;
            }
        }

        protected override void DrawAt(Vector3 drawLoc, bool flip = false)
        {
            base.DrawAt(drawLoc, flip);
            if (WorkingNow)
            {
                // The glow overlay uses the def's texture path with "_ON" appended. It is created
                // once and drawn slightly higher so it renders above the base graphic.
                graphicOff ??= GraphicDatabase.Get(def.graphicData.graphicClass, (def.graphicData.texPath + "_ON"),
                    ShaderDatabase.MoteGlow, def.graphicData.drawSize, DrawColor, DrawColorTwo, null);
                graphicOff.Draw(DrawPos + new Vector3(0f, 0.01f, 0f), base.Rotation, this);
            }

            var worldTarget = base.Rotation.AsQuat;

            if (compPowerTrader.PowerOn)
            {
                // A red LED and a progress bar mean a run is in progress. center.y++ raises the
                // bar's altitude so it draws above the building.
                if (!CanEmptyNow && !CanLoadNow && compPowerTrader.PowerOn && compRefuelable.HasFuel)
                {
                    KurinFabricator_LEDsUtility.DrawLED(DrawPos + led, worldTarget,
                        KurinFabricator_LEDsGraphics.redLED);
                    var center = DrawPos;
                    center.x += 0.21875f;
                    center.y++;
                    center.z += -0.21875f;
                    GenDraw.FillableBarRequest r = default;
                    r.center = center;
                    r.size = BarSize;
                    r.fillPercent = Progress;
                    r.filledMat = BarFilledMat;
                    r.unfilledMat = BarUnfilledMat;
                    r.margin = 0.1f;
                    Rot4 rotation = Rot4.North;
                    r.rotation = rotation;
                    GenDraw.DrawFillableBar(r);
                }

                // A yellow LED means the output is ready to empty, a blue LED means the machine is
                // ready to load. The two are mutually exclusive, since CanLoadNow needs amount ==
                // 0.
                if (CanEmptyNow)
                {
                    KurinFabricator_LEDsUtility.DrawLED(DrawPos + led, worldTarget,
                        KurinFabricator_LEDsGraphics.yellowLED);
                }
                else
                {
                    if (CanLoadNow)
                    {
                        KurinFabricator_LEDsUtility.DrawLED(DrawPos + led, worldTarget,
                            KurinFabricator_LEDsGraphics.blueLED);
                    }
                }
            }
        }
    }
}
