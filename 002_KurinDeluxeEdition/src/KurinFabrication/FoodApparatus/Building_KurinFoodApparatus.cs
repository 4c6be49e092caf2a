/*
 * Runs a food fabricator: the player picks a PrintDef from a float menu, where research-locked
 * entries appear but are disabled. The chosen def's costs, time and product are then loaded into
 * the ingredient tracker, and the building enters the Filling stage. Pawns fill it through the
 * matching work giver. When processing ends, FinishAction clears the tracker and, with the repeat
 * toggle on, starts the last def again. The tracker is created on first spawn and restored by
 * ExposeData on load, and a glowing overlay is drawn while the building is working.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;
using Verse;
using KurinDeluxeEdition.KurinFabrication.Fabricator;


namespace KurinDeluxeEdition.KurinFabrication.FoodApparatus;

[StaticConstructorOnStartup]
public class Building_KurinFoodApparatus : Building_KurinFabricatorBase
{
    public PrintDef lastDef;
    public bool repeatLastDef;
    private Graphic graphicOff;
    public CompBreakdownable compBreakdownable;
    private static readonly Material BarUnfilledMat = SolidColorMaterials.SimpleSolidColorMaterial(new Color(0.3f, 0.3f, 0.3f));
    private Material barFilledCachedMat;
    private static readonly Vector2 BarSize = new Vector2(0.45f, 0.08f);
    /// <summary>
    /// Both ends are blue, so the lerped bar colour is blue at any progress.
    /// </summary>
    private static readonly Color BarZeroProgressColor = Color.blue;
    private static readonly Color BarFinishedProgressColor = Color.blue;

    private Material BarFilledMat
    {
        get
        {
            // Built on first access and then cached, so the colour reflects Progress at that
            // moment only.
            if (this.barFilledCachedMat == null)
                this.barFilledCachedMat = SolidColorMaterials.SimpleSolidColorMaterial(Color.Lerp(Building_KurinFoodApparatus.BarZeroProgressColor, Building_KurinFoodApparatus.BarFinishedProgressColor, this.Progress));
            return this.barFilledCachedMat;
        }
    }

    /// <summary>
    /// Mathf.Lerp clamps its factor to 0..1, so this is CraftingFinishedPercentage clamped to that
    /// range; for example, 1.3 gives 1 and -0.2 gives 0.
    /// </summary>
    public float Progress => Mathf.Lerp(0.0f, 1f, this.CraftingFinishedPercentage);

    public Vector3 led = new Vector3(0.8f, 1f, 0.09375f);
    public override void StartProcessing()
    {
        var options = new List<FloatMenuOption>();
        foreach (PrintDef def in from def in DefDatabase<PrintDef>.AllDefs
                 orderby def.order
                 select def)
        {
            bool disabled = false;
            // An option is disabled only when it names a research project that is unfinished; defs
            // without required research are always enabled.
            if (def.requiredResearch != null && !def.requiredResearch.IsFinished)
            {

                disabled = true;
            }

            // A disabled entry shows the research-needed label with the project's name instead of
            // the print label.
            var item = new FloatMenuOption(!disabled ? 
                "KurinFabricatorPrint".Translate(ThingDef.Named(def.product.defName).LabelCap.ToLower()) : 
                "KurinFabricatorNeedResearch".Translate(ThingDef.Named(def.product.defName).LabelCap.ToLower(), def.requiredResearch.LabelCap), () =>
            {
                // This check keeps a disabled entry from starting a print even if its action runs.
                if (!disabled)
                {
                    lastDef = def;
                    StartProcessing(def);
                }
            });
            item.Disabled = disabled;
            options.Add(item);
        }
        if (options.Count > 0)
        {
            var window = new FloatMenu(options);
            Find.WindowStack.Add(window);
        }
    }

    public void StartProcessing(PrintDef def)
    {
        // Leftover requests are cleared first, then each cost is copied into a new request, so the
        // tracker holds its own objects rather than the def's list entries.
        ingredientsUtility.ingredients.Clear();
        foreach (var request in def.costList)
        {
            var localRequest = new KurinFabricator_RequestUtility();
            localRequest.thingDef = request.thingDef;
            localRequest.amount = request.amount;
            ingredientsUtility.ingredients.Add(localRequest);
        }
        printingTime = def.timeCost;
        thingPrinted = KurinFabricator_OutputUtility.PrintProduct(def.product, Map.Tile);
        productAmount = def.productAmount;
        // Filling is the stage the work giver looks for, so pawns begin bringing ingredients only
        // after this line.
        printingStage = PrintingStage.Filling;
    }

    public override void FinishAction()
    {
        // The repeat path calls StartProcessing directly, so lastDef keeps the def that was last
        // chosen from the menu.
        ingredientsUtility.ingredients.Clear();
        if (repeatLastDef && lastDef != null)
        {
            StartProcessing(lastDef);
        }
    }

    public override string ProductIcon()
    {
        return lastDef.productIcon;
    }

    public override void ExposeData()
    {
        base.ExposeData();
        // The tracker is rebuilt with this building's ingredients and storageSettings as
        // constructor arguments, so it points at the right containers after loading.
        Scribe_Deep.Look(ref ingredientsUtility, "ingredientsUtility", new object[] {ingredients, storageSettings});
        Scribe_Defs.Look(ref lastDef, "lastDef");
        Scribe_Values.Look(ref repeatLastDef, "repeatLastDef", false);
    }

    public override void SpawnSetup(Map map, bool respawningAfterLoad)
    {
        base.SpawnSetup(map, respawningAfterLoad);
        compPowerTrader = GetComp<CompPowerTrader>();
        compBreakdownable = GetComp<CompBreakdownable>();
        // On load the tracker was already restored by ExposeData, so a new one is created only on
        // first spawn.
        if (respawningAfterLoad) return;
        ingredientsUtility = new KurinFabricator_IngredientsUtility(ingredients, storageSettings);
    }

    public override IEnumerable<Gizmo> GetGizmos()
    {
        foreach (var gizmo in base.GetGizmos())
        {
            yield return gizmo;
        }
        yield return new Command_Toggle
        {
            defaultLabel = "Repeat".Translate(),
            defaultDesc = "Repeats the last recipe after processing is done.",
            isActive = () => repeatLastDef,
            toggleAction = () => { repeatLastDef = repeatLastDef == false; }
        };
    }
    public virtual bool WorkingNow
    {
        get
        {
            // True only when the flick switch wants it on, the power comp is absent or powered,
            // and a CompBreakdownable exists and is not broken down.
            if (FlickUtility.WantsToBeOn(this))
            {
                if (compPowerTrader == null || compPowerTrader.PowerOn)
                {
                    if (compBreakdownable != null)
                    {
                        return compBreakdownable.BrokenDown == false;
                    }
                }
            }
            return false;
        }
    }

    protected override void DrawAt(Vector3 drawLoc, bool flip = false)
    {
        base.DrawAt(drawLoc, flip);

        if (WorkingNow)        
        {
            // The "_ON" graphic is cached after the first working draw; adding drawOffset keeps
            // the overlay lined up with an offset base graphic.
            if(graphicOff == null) {  graphicOff = GraphicDatabase.Get(def.graphicData.graphicClass, def.graphicData.texPath + "_ON", ShaderDatabase.MoteGlow, def.graphicData.drawSize, DrawColor, DrawColorTwo); }
            graphicOff.Draw(DrawPos + new Vector3(0, 0.01f, 0) + def.graphicData.drawOffset, Rotation, this);
        }
    }
}
