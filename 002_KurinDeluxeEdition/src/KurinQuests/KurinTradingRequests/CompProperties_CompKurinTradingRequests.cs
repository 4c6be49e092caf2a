/*
 * Holds the impact sound and the incoming and leaving skyfaller defs set in XML, and binds these
 * properties to CompKurinTradingRequests.
 */
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinTradingRequests;

public class CompProperties_CompKurinTradingRequests : CompProperties
{
	public SoundDef soundImpact;

	public ThingDef incomingSkyfaller;

	public ThingDef leavingSkyfaller;

	public CompProperties_CompKurinTradingRequests()
	{
		compClass = typeof(CompKurinTradingRequests);
	}
}
