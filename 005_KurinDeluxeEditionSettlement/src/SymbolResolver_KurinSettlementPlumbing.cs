/*
 * Lays a steel sewage pipe on each in-bounds edge cell of the resolve rectangle, owned by
 * rp.faction, but only when Dubs Bad Hygiene is detected.
 */
using System.Collections.Generic;
using RimWorld;
using RimWorld.BaseGen;
using KurinDeluxeEditionSettlement;
using Verse;

namespace KurinDeluxeEditionSettlement
{
    public class SymbolResolver_KurinSettlementPlumbing : SymbolResolver
    {
        public override void Resolve(ResolveParams rp)
        {
			if (ModsConfig.IsActive("Dubwise.DubsBadHygiene") || ModLister.HasActiveModWithName("Dubs Bad Hygiene"))
			{
				foreach (IntVec3 edgeCell in rp.rect.EdgeCells)
				{
					if (edgeCell.InBounds(BaseGen.globalSettings.map))
					{
						TrySpawnPlumbing(edgeCell, rp);
					}
				}
			}
        }

        private Thing TrySpawnPlumbing(IntVec3 c, ResolveParams rp)
        {
            Map map = BaseGen.globalSettings.map;
            List<Thing> thingList = c.GetThingList(map);
            for (int i = 0; i < thingList.Count; i++)
            {
                // One indestructible thing on the cell blocks the pipe, and so does an existing
                // pipe, so running this again adds no duplicates.
                if (!thingList[i].def.destroyable)
                {
                    return null;
                }
                if (thingList[i].def.defName == "sewagePipeStuff")
                {
                    return null;
                }
            }
            Thing thing = ThingMaker.MakeThing(ThingDef.Named("sewagePipeStuff"), ThingDef.Named("Steel"));
            thing.SetFaction(rp.faction);
            // Returns the spawned pipe, or null when the cell was skipped; Resolve ignores the
            // result either way.
            return GenSpawn.Spawn(thing, c, map);
        }
    }
}
