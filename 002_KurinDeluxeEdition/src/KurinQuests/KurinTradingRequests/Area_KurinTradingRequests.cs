using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinTradingRequests;

/// <summary>The area where the Republic's trading shuttles land.</summary>
public class Area_KurinTradingRequests : Area
{
	public Area_KurinTradingRequests(AreaManager areaManager) : base(areaManager)
	{
	}
}
