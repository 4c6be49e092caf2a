/*
 * Def holding a list of KurinFabricator_RequestUtility costs, a product ThingDef whose amount
 * defaults to 1, and a time cost and order that both default to 0.
 */
using System.Collections.Generic;
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.ChargingStation
{
    public class ChargeDef : Def
    {
        public List<KurinFabricator_RequestUtility> costList = new List<KurinFabricator_RequestUtility>();

        public int productAmount = 1;
        public int timeCost = 0;
        public int order = 0;
        public ThingDef product = null;
    }
}
