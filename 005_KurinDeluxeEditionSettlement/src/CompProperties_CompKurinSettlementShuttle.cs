/*
 * Points compClass at CompKurinSettlementShuttle and carries a leavingSkyfaller ThingDef for that
 * comp to read.
 */
using RimWorld;
using Verse;
using Verse.AI;

namespace KurinDeluxeEditionSettlement;

public class CompProperties_CompKurinSettlementShuttle : CompProperties
{
	public ThingDef leavingSkyfaller;

	public CompProperties_CompKurinSettlementShuttle()
	{
		compClass = typeof(CompKurinSettlementShuttle);
	}
}
