/*
 * Describes one food apparatus recipe: ingredient costs, time cost, the product and its amount, a
 * menu sort order, an optional research requirement and an icon path.
 */
using System.Collections.Generic;
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.FoodApparatus;

public class PrintDef : Def
{
    public int timeCost = 0;
    public int order = 0;
    public ThingDef product;
    public ResearchProjectDef requiredResearch;
    public List<KurinFabricator_RequestUtility> costList = new List<KurinFabricator_RequestUtility>();
    public int productAmount = 1;
    public string productIcon = "UI/Commands/ViewQuest";
}
