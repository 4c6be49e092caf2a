/*
 * Lets the player pick a ChargeDef from a float menu, then loads that def's costs, time and
 * product into the shared ingredient tracker and moves the station to the Filling stage. When
 * processing ends, FinishAction clears the tracker and, if the repeat toggle is on, starts the
 * last chosen def again. The tracker is built on first spawn and restored by ExposeData on load,
 * and a glowing overlay is drawn while the station is working.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using RimWorld;
using UnityEngine;
using Verse;


namespace KurinDeluxeEdition.KurinFabrication.ChargingStation;

public class Building_KurinChargingStation : Building_KurinChargingStationBase
{
    /// <summary>
    /// Set only when a menu option is picked, so a repeated run reuses it without reassigning it;
    /// saved by ExposeData.
    /// </summary>
    public ChargeDef lastDef;
    public bool repeatLastDef;
    private Graphic graphicOff;
    public CompBreakdownable compBreakdownable;
    public override void StartProcessing()
    {
        var options = new List<FloatMenuOption>();
        foreach (var def in DefDatabase<ChargeDef>.AllDefs.OrderBy(def => def.order))
        {
            // Nothing here sets this to true, so every charge option is enabled; the click action
            // still checks it before starting.
            var disabled = false;

            var item = new FloatMenuOption(
                "KurinChargerCharge".Translate(ThingDef.Named(def.product.defName).LabelCap.ToLower()), () =>
            {
                if (!disabled)
                {
                    lastDef = def;
                    StartProcessing(def);
                }
            });
            item.Disabled = disabled;
            options.Add(item);
        }
        // With no ChargeDef loaded the list is empty and no menu opens.
        if (options.Count > 0)
        {
            var window = new FloatMenu(options);
            Find.WindowStack.Add(window);
        }
    }

    public void StartProcessing(ChargeDef def)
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
        // The stage changes only after the ingredients, time and product are all set.
        printingStage = PrintingStage.Filling;
    }

    public override void FinishAction()
    {
        ingredientsUtility.ingredients.Clear();
        if (repeatLastDef && lastDef != null)
        {
            StartProcessing(lastDef);
        }
    }

    public override void ExposeData()
    {
        base.ExposeData();
        // The building's ingredients and storageSettings are passed as constructor arguments, so a
        // loaded tracker is built around this building's own containers.
        Scribe_Deep.Look(ref ingredientsUtility, "ingredientsUtility", ingredients, storageSettings);
        Scribe_Defs.Look(ref lastDef, "lastDef");
        Scribe_Values.Look(ref repeatLastDef, "repeatLastDef", false);
    }

    public override void SpawnSetup(Map map, bool respawningAfterLoad)
    {
        base.SpawnSetup(map, respawningAfterLoad);
        compPowerTrader = GetComp<CompPowerTrader>();
        compBreakdownable = GetComp<CompBreakdownable>();
        // After a load the tracker comes from ExposeData, so a new one is built only on first
        // spawn; building one here would replace the saved requests.
        if (respawningAfterLoad) return;
        ingredientsUtility = new KurinFabricator_IngredientsUtility(ingredients, storageSettings);
    }

    public override IEnumerable<Gizmo> GetGizmos()
    {
        foreach (var gizmo in base.GetGizmos())
        {
            yield return gizmo;
        }
        yield return new Command_Toggle()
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
            // True only when the flick switch wants it on, there is no power comp or the power is
            // on, and a CompBreakdownable exists and is not broken down; a building without that
            // comp reads as not working.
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
            // The texPath plus "_ON" graphic is loaded on the first draw while working and then
            // cached; the 0.01 y offset draws it just above the base graphic.
            if(graphicOff == null) {  graphicOff = GraphicDatabase.Get(def.graphicData.graphicClass, def.graphicData.texPath + "_ON", ShaderDatabase.MoteGlow, def.graphicData.drawSize, DrawColor, DrawColorTwo); }
            graphicOff.Draw(DrawPos + new Vector3(0, 0.01f, 0), Rotation, this);
        }
    }
}
