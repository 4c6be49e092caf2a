/*
 * Provides a fabricator building where the player picks a PrintDef from a float menu. The chosen
 * def's cost, time and product are loaded into the inherited processing state so the base class
 * can run the filling and printing cycle. Entries whose required research is unfinished appear
 * greyed out and do nothing when clicked. The chosen def is kept in lastDef, saved with the
 * building, and started again by FinishAction when repeatLastDef is set. While the building is
 * switched on, powered and not broken down, a glowing overlay is drawn over the base graphic.
 */
using RimWorld;
using UnityEngine;
using System.Linq;
using Verse;
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using System.Collections.Generic;

namespace KurinDeluxeEdition.KurinFabrication.FabricatorAdvanced
{
    public class Building_KurinFabricatorAdvanced : Building_KurinFabricatorBase
    {
        public override void StartProcessing()
        {
            List<FloatMenuOption> options = new List<FloatMenuOption>();
            // Defs are listed by their order field, so menu position follows the def data rather
            // than load order.
            foreach (PrintDef def in from def in DefDatabase<PrintDef>.AllDefs orderby def.order select def)
            {
                bool disabled = false;
                if (def.requiredResearch != null && !def.requiredResearch.IsFinished)
                {
                    disabled = true;
                }
				// The research-needed label reads def.requiredResearch, but it is only built when
				// disabled is true, which requires requiredResearch to be non-null.
				FloatMenuOption item = new FloatMenuOption((!disabled) ? "KurinFabricatorPrint".Translate(ThingDef.Named(def.product.defName).LabelCap.ToLower()) : "KurinFabricatorNeedResearch".Translate(ThingDef.Named(def.product.defName).LabelCap.ToLower(), def.requiredResearch.LabelCap), delegate
				{
                    // The delegate captures this iteration's def and disabled flag, and repeats
                    // the check so a locked entry never starts a job.
                    if (!disabled)
                    {
                        lastDef = def;
                        StartProcessing(def);
                    }
                });
                item.Disabled = disabled;
                options.Add(item);
            }
            // With no PrintDef in the database the list stays empty and no menu window is opened.
            if (options.Count > 0)
            {
                FloatMenu window = new FloatMenu(options);
                Find.WindowStack.Add(window);
            }
        }

        public void StartProcessing(PrintDef def)
        {
            // Any previous request is dropped first, and each cost entry is copied into a new
            // request object so the request list shares no objects with the def's costList.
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
            // Filling is set only after the ingredients, time, product and amount are all in
            // place.
            printingStage = PrintingStage.Filling;
        }

        public override void FinishAction()
        {
            // When repeat is on, the same def is loaded again at once, so the building keeps
            // producing one product until repeatLastDef is cleared.
            ingredientsUtility.ingredients.Clear();
            if (repeatLastDef && lastDef != null)
            {
                StartProcessing(lastDef);
            }
        }

        public override string ProductIcon()
        {
            // lastDef is only assigned when the player picks an entry from the menu.
            return lastDef.productIcon;
        }

        /// <summary>
        /// Def last chosen from the menu, saved as a def reference so it survives a reload.
        /// </summary>
        public PrintDef lastDef;

        public bool repeatLastDef;

        public override void ExposeData()
        {
            base.ExposeData();
            // On load the helper is rebuilt with ingredients and storageSettings as constructor
            // arguments; SpawnSetup skips creating a new one after loading so this restored
            // instance is kept.
            Scribe_Deep.Look(ref ingredientsUtility, "ingredientsUtility", ingredients, storageSettings);
            Scribe_Defs.Look(ref lastDef, "lastDef");
            Scribe_Values.Look(ref repeatLastDef, "repeatLastDef", false);
        }

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            // Components are looked up on every spawn, including after a load, because ExposeData
            // does not save them.
            compPowerTrader = GetComp<CompPowerTrader>();
            compBreakdownable = GetComp<CompBreakdownable>();
            if (!respawningAfterLoad)
            {
                ingredientsUtility = new KurinFabricator_IngredientsUtility(ingredients, storageSettings);
            }
        }
 
        public override IEnumerable<Gizmo> GetGizmos()
		{
            // Base gizmos are passed through unchanged; no gizmo of its own is added.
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
                // A missing power or breakdown component counts as satisfied, so then only the
                // flick switch decides.
                return FlickUtility.WantsToBeOn(this) && (compPowerTrader == null || compPowerTrader.PowerOn) && (compBreakdownable == null || !compBreakdownable.BrokenDown);
            }
        }

        protected override void DrawAt(Vector3 drawLoc, bool flip = false)
        {
            base.DrawAt(drawLoc, flip);
            if (WorkingNow)
            {
                // The overlay is built lazily on the first working frame and reused, from the
                // texture path with _ON appended and the glow shader.
                if (graphicOff == null)
                {
                    graphicOff = GraphicDatabase.Get(def.graphicData.graphicClass, (def.graphicData.texPath + "_ON"), ShaderDatabase.MoteGlow, def.graphicData.drawSize, this.DrawColor, this.DrawColorTwo);
                }
                // Raising y by 0.01 puts the overlay just above the base graphic so it draws on
                // top.
                graphicOff.Draw(DrawPos + new Vector3(0, 0.01f, 0), Rotation, this);
            }
        }
        private Graphic graphicOff;
        public CompBreakdownable compBreakdownable;
    }
}
