/*
 * Fills every water storage component on things within the rectangle of the map being generated,
 * gathering distinct components in a shared list before filling each once.
 */
using System.Collections.Generic;
using DubsBadHygiene;
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlementHygiene
{
	public class SymbolResolver_KurinSettlementFillWater : SymbolResolver
	{
		public override void Resolve(ResolveParams rp)
		{
			Map map = BaseGen.globalSettings.map;
			waterTanks.Clear();
			using (CellRect.Enumerator iterator = rp.rect.GetEnumerator())
			{
				while (iterator.MoveNext())
				{
					List<Thing> thingList = iterator.Current.GetThingList(map);
					for (int i = 0; i < thingList.Count; i++)
					{
						CompWaterStorage comp = thingList[i].TryGetComp<CompWaterStorage>();
						// A multi-cell thing appears in each cell it covers, so Contains keeps one
						// tank from being listed twice.
						if (comp != null && !waterTanks.Contains(comp))
						{
							waterTanks.Add(comp);
						}
					}
				}
			}
			for (int j = 0; j < waterTanks.Count; j++)
			{
				waterTanks[j].FillTank();
			}
			waterTanks.Clear();
		}

		/// <summary>
		/// Shared by all calls; cleared before and after each pass.
		/// </summary>
		private static List<CompWaterStorage> waterTanks = new List<CompWaterStorage>();
	}
}
