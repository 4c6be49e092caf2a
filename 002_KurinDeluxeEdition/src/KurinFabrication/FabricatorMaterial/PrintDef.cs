/*
 * Def data describing one material print: its ingredient cost list, the produced ThingDef and
 * output amount, icon path, research gate, ordering value and time cost.
 */
using System.Collections.Generic;
using KurinDeluxeEdition.KurinFabrication.Fabricator;
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.FabricatorMaterial
{
	public class PrintDef : Def
	{
		public List<KurinFabricator_RequestUtility> costList = new List<KurinFabricator_RequestUtility>();

		public int order;

		public int productAmount = 1;

		public string productIcon = "UI/Commands/ViewQuest";

		public ResearchProjectDef requiredResearch;

		public ThingDef product;

		public int timeCost;
	}
}
