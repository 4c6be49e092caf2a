/*
 * Sets compClass in the constructor, so things given these properties get a
 * CompKurinSettlementCorner comp.
 */
using RimWorld;
using Verse;
using Verse.AI;

namespace KurinDeluxeEditionSettlement;

public class CompProperties_CompKurinSettlementCorner : CompProperties
{
	public CompProperties_CompKurinSettlementCorner()
	{
		compClass = typeof(CompKurinSettlementCorner);
	}
}
