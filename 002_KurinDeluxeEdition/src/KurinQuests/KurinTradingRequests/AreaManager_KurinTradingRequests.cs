/*
 * Extension method that returns the map's trading-shuttle landing area, creating one the first
 * time it is asked for.
 */
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinTradingRequests;

public static class AreaManager_KurinTradingRequests
{
	public static Area_KurinTradingRequests TradingShuttleLandingZone(this AreaManager areaManager)
	{
		Area_KurinTradingRequests area_KurinTradingRequests = areaManager.Get<Area_KurinTradingRequests>();
		if (area_KurinTradingRequests == null)
		{
			area_KurinTradingRequests = new Area_KurinTradingRequests(areaManager);
			// Registering the new area means later Get calls find it instead of building another.
			areaManager.AllAreas.Add(area_KurinTradingRequests);
		}
		return area_KurinTradingRequests;
	}
}
