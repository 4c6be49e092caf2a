/*
 * Def loaded from XML describing one fabricator recipe: its ingredient costs, sort order, product
 * and quantity, icon path, optional research gate and time cost.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.Fabricator;

public class PrintDef : Def
{
    public List<KurinFabricator_RequestUtility> costList = [];

    public int order;
    public ThingDef product;

    /// <summary>
    /// Defaults to one product per print; the icon defaults to a stock UI texture.
    /// </summary>
    public int productAmount = 1;

    public string productIcon = "UI/Commands/ViewQuest";
    [CanBeNull] public ResearchProjectDef requiredResearch;
    public int timeCost;
}
