/*
 * Provides a fabricator building with the same menu-driven job setup, repeat option and saving as
 * the advanced fabricator, plus a status display drawn each frame. The player picks a PrintDef
 * from a float menu. Its costs, time and product are loaded into the inherited state, and
 * printingStage is set to Filling for the base class to carry on. While powered, an LED shows the
 * current stage, and during Working a progress bar filled from CraftingFinishedPercentage is drawn
 * next to the building. The bar's materials, size and colors are static and are created when the
 * class is initialised at game start.
 */
using RimWorld;
using UnityEngine;
using Verse;
using System.Linq;
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using System.Collections.Generic;

namespace KurinDeluxeEdition.KurinFabrication.FabricatorMaterial
{
    [StaticConstructorOnStartup]
    public class Building_KurinFabricatorMaterial : Building_KurinFabricatorBase
    {
        private Material BarFilledMat
        {
            get
            {
                // The filled material is made once, on first read, with a color lerped by the
                // progress at that moment, and that same material is reused for every later frame.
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
                // Lerp from 0 to 1 clamps its factor, so this is CraftingFinishedPercentage
                // limited to 0..1; for example, 0.4 stays 0.4 and 1.3 becomes 1.
                return Mathf.Lerp(0f, 1f, CraftingFinishedPercentage);
            }
        }

        public override void StartProcessing()
        {
            List<FloatMenuOption> options = new List<FloatMenuOption>();
            // Entries are sorted by each def's order field.
            foreach (PrintDef def in from def in DefDatabase<PrintDef>.AllDefs orderby def.order select def)
            {
                bool disabled = false;
                if (def.requiredResearch != null && !def.requiredResearch.IsFinished)
                {
                    disabled = true;
                }
				// The research-needed text is only built for disabled entries, and those always
				// have a non-null requiredResearch.
				FloatMenuOption item = new FloatMenuOption((!disabled) ? "KurinFabricatorPrint".Translate(ThingDef.Named(def.product.defName).LabelCap.ToLower()) : "KurinFabricatorNeedResearch".Translate(ThingDef.Named(def.product.defName).LabelCap.ToLower(), def.requiredResearch.LabelCap), delegate
				{
                    // The check is repeated inside the action so that clicking a locked entry
                    // never sets lastDef or starts a job.
                    if (!disabled)
                    {
                        lastDef = def;
                        StartProcessing(def);
                    }
                });
                item.Disabled = disabled;
                options.Add(item);
            }
            // No window opens when there are no PrintDefs at all.
            if (options.Count > 0)
            {
                FloatMenu window = new FloatMenu(options);
                Find.WindowStack.Add(window);
            }
        }

        public void StartProcessing(PrintDef def)
        {
            // Any earlier request is cleared, then each cost entry is copied into a fresh request
            // object instead of sharing the def's instances.
            ingredientsUtility.ingredients.Clear();
            foreach (KurinFabricator_RequestUtility item in def.costList)
            {
                KurinFabricator_RequestUtility kurinFabricator_RequestUtility = new KurinFabricator_RequestUtility();
                kurinFabricator_RequestUtility.thingDef = item.thingDef;
                kurinFabricator_RequestUtility.amount = item.amount;
                ingredientsUtility.ingredients.Add(kurinFabricator_RequestUtility);
            }
            printingTime = def.timeCost;
            thingPrinted = KurinFabricator_OutputUtility.PrintProduct(def.product, Map.Tile);
            productAmount = def.productAmount;
            // The stage changes to Filling only after every job field has been set.
            printingStage = PrintingStage.Filling;
        }

        public override void FinishAction()
        {
            // With repeat on, lastDef is reloaded right away, so jobs keep repeating until the
            // flag is turned off.
            ingredientsUtility.ingredients.Clear();
            if (repeatLastDef && lastDef != null)
            {
                StartProcessing(lastDef);
            }
        }

        public override string ProductIcon()
        {
            // lastDef is assigned only from the menu action.
            return lastDef.productIcon;
        }

        public PrintDef lastDef;

        public bool repeatLastDef;

        public override void ExposeData()
        {
            base.ExposeData();
            // After a load the saved helper is restored here, and SpawnSetup leaves it alone when
            // respawningAfterLoad is true.
            Scribe_Deep.Look(ref ingredientsUtility, "ingredientsUtility", ingredients, storageSettings);
            Scribe_Defs.Look(ref lastDef, "lastDef");
            Scribe_Values.Look(ref repeatLastDef, "repeatLastDef", false);
        }

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            // These components are looked up again on each spawn, because they are not saved.
            compPowerTrader = GetComp<CompPowerTrader>();
            compBreakdownable = GetComp<CompBreakdownable>();
            if (!respawningAfterLoad)
            {
                ingredientsUtility = new KurinFabricator_IngredientsUtility(ingredients, storageSettings);
            }
        }
 
        public override IEnumerable<Gizmo> GetGizmos()
		{
            // Only base gizmos are yielded; this class adds none.
            using (IEnumerator<Gizmo> enumerator = base.GetGizmos().GetEnumerator())
            {
                while (enumerator.MoveNext())
                {
                    Gizmo giz = enumerator.Current;
                    yield return giz;
                }
            }
            yield break;
        }

        public virtual bool WorkingNow
        {
            get
            {
                // A missing power or breakdown component does not block work; then only the flick
                // switch matters.
                return FlickUtility.WantsToBeOn(this) && (compPowerTrader == null || compPowerTrader.PowerOn) && (compBreakdownable == null || !compBreakdownable.BrokenDown);
            }
        }

        protected override void DrawAt(Vector3 drawLoc, bool flip = false)
        {
            base.DrawAt(drawLoc, flip);
			if (this.WorkingNow)
			{
                if (graphicOff == null)
                {
                    // Built once on the first working frame from texPath plus _ON, with the glow
                    // shader, and reused afterwards.
                    graphicOff = GraphicDatabase.Get(def.graphicData.graphicClass, (def.graphicData.texPath + "_ON"), ShaderDatabase.MoteGlow, def.graphicData.drawSize, this.DrawColor, this.DrawColorTwo);
                }
				graphicOff.Draw(DrawPos + new Vector3(0, 0.01f, 0), Rotation, this);
			}
            // The building's rotation is passed to every LED draw below.
            Quaternion quaternion = Rotation.AsQuat;
            // The LEDs and the bar are drawn only while the power component reports power on.
            if (compPowerTrader.PowerOn)
            {
                if (printingStage == PrintingStage.Working)
                {
                    KurinFabricator_LEDsUtility.DrawLED(DrawPos + led, quaternion, KurinFabricator_LEDsGraphics.redLED);
                    Vector3 center = DrawPos;
                    // Moves the bar 0.21875 east and 0.21875 south of the building's center, and
                    // raises y by 1 so it draws above the building.
                    center.x += 0.21875f;
                    center.y++;
                    center.z += -0.21875f;
                    GenDraw.DrawFillableBar(new GenDraw.FillableBarRequest
                    {
                        center = center,
                        size = BarSize,
                        fillPercent = Progress,
                        filledMat = BarFilledMat,
                        unfilledMat = BarUnfilledMat,
                        margin = 0.1f,
                        rotation = Rot4.North
                    });
                }
                // Finished shows a yellow LED and Filling a blue one; Working shows red with the
                // bar above, and any other stage draws no LED.
                if (printingStage == PrintingStage.Finished)
                {
                    KurinFabricator_LEDsUtility.DrawLED(DrawPos + led, quaternion, KurinFabricator_LEDsGraphics.yellowLED);
                }
                else
                {
                    if (printingStage == PrintingStage.Filling)
                    {
                        KurinFabricator_LEDsUtility.DrawLED(DrawPos + led, quaternion, KurinFabricator_LEDsGraphics.blueLED);
                    }
                }
            }
        }
        /// <summary>
        /// Offset from DrawPos to the LED: 0.8 along x and 0.09375 along z, with y raised by 1 to
        /// draw above the building; the offset is added without applying the building's rotation.
        /// </summary>
        public Vector3 led = new Vector3(0.8f, 1f, 0.09375f);
        /// <summary>
        /// Gray shown for the empty part of the progress bar.
        /// </summary>
        private static readonly Material BarUnfilledMat = SolidColorMaterials.SimpleSolidColorMaterial(new Color(0.3f, 0.3f, 0.3f));

        /// <summary>
        /// Bar width 0.45 and height 0.08, in cell units.
        /// </summary>
        private static readonly Vector2 BarSize = new Vector2(0.45f, 0.08f);

        /// <summary>
        /// Start and end colors that BarFilledMat lerps between by progress.
        /// </summary>
        private static readonly Color BarZeroProgressColor = Color.blue;

        private static readonly Color BarFinishedProgressColor = Color.blue;
        private Graphic graphicOff;
        public CompBreakdownable compBreakdownable;
        /// <summary>
        /// Backing cache for BarFilledMat, null until it is first read.
        /// </summary>
        private Material barFilledCachedMat;
    }
}
