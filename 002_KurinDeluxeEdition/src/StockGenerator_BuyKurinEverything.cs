/*
 * Lets a trader buy any item whose base market value per unit of volume reaches minValuePerUnit,
 * while generating nothing for its own stock.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse;

namespace KurinDeluxeEdition
{
	public class StockGenerator_BuyKurinEverything : StockGenerator
	{
		public override IEnumerable<Thing> GenerateThings(int forTile, Faction faction = null)
		{
			return Enumerable.Empty<Thing>();
		}

		public override bool HandlesThingDef(ThingDef thingDef)
		{
			// For example, a value of 10 at volume 0.5 gives 20 per unit, which passes the 0.001
			// floor.
			return thingDef.category == ThingCategory.Item && thingDef.BaseMarketValue / thingDef.VolumePerUnit >= this.minValuePerUnit;
		}

		public float minValuePerUnit = 0.001f;
	}
}
