/*
 * Sets each temperature-control component found on things inside the rect to target -12 °C. Each
 * distinct component is gathered once into a shared scratch list, which is cleared before and
 * after use.
 */
using System.Collections.Generic;
using RimWorld;
using RimWorld.BaseGen;
using Verse;

namespace KurinDeluxeEditionSettlement
{
	public class SymbolResolver_KurinSettlementCoolerTemp : SymbolResolver
	{
		public override void Resolve(ResolveParams rp)
		{
			Map map = BaseGen.globalSettings.map;
			coolers.Clear();
			foreach (IntVec3 c in rp.rect)
			{
				foreach (Thing thing in map.thingGrid.ThingsListAt(c))
				{
					CompTempControl compTempControl = thing.TryGetComp<CompTempControl>();
					if (compTempControl != null && !coolers.Contains(compTempControl))
					{
						coolers.Add(compTempControl);
					}
				}
			}
			for (int i = 0; i < coolers.Count; i++)
			{
				coolers[i].targetTemperature = -12f;
			}
			coolers.Clear();
		}

		/// <summary>
		/// Static, so every instance shares it; Resolve always leaves it empty on return.
		/// </summary>
		private static List<CompTempControl> coolers = new List<CompTempControl>();
	}
}
