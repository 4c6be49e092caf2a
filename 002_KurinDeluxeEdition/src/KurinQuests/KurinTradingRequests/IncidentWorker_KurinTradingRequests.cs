using System.Linq;
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinTradingRequests;

/// <summary>Makes the Republic's trading shuttles of the five kinds and lands them; as an incident, lands one of its def's kind on a player home map.</summary>
public class IncidentWorker_KurinTradingRequests : IncidentWorker
{
	protected override bool TryExecuteWorker(IncidentParms parms)
	{
		Map map = Find.AnyPlayerHomeMap;
		if (map == null)
		{
			return false;
		}
		Thing shuttle = def == KurinDefOf.Kurin_ExoticTradingShuttle ? MakeExoticTradingShuttle(map)
			: def == KurinDefOf.Kurin_FoodTradingShuttle ? MakeFoodTradingShuttle(map)
			: def == KurinDefOf.Kurin_MedicalTradingShuttle ? MakeMedicalTradingShuttle(map)
			: def == KurinDefOf.Kurin_ResellerTradingShuttle ? MakeResellerTradingShuttle(map)
			: MakeStandardTradingShuttle(map);
		LandTradingShuttle(map, shuttle);
		return true;
	}

	public static Thing MakeStandardTradingShuttle(Map map) => MakeTradingShuttle("Kurin_TradingShuttle_Standard");

	public static Thing MakeExoticTradingShuttle(Map map) => MakeTradingShuttle("Kurin_TradingShuttle_Exotic");

	public static Thing MakeFoodTradingShuttle(Map map) => MakeTradingShuttle("Kurin_TradingShuttle_Food");

	public static Thing MakeMedicalTradingShuttle(Map map) => MakeTradingShuttle("Kurin_TradingShuttle_Medical");

	public static Thing MakeResellerTradingShuttle(Map map) => MakeTradingShuttle("Kurin_TradingShuttle_Reseller");

	/// <summary>The shuttle, the Republic's, with a trader stocked from the trader kind.</summary>
	private static Thing MakeTradingShuttle(string traderKind)
	{
		Faction republic = Find.FactionManager.FirstFactionOfDef(KurinDefOf.Kurin_Faction_Republic);
		Thing shuttle = ThingMaker.MakeThing(ThingDef.Named("Kurin_TradingShuttle"));
		shuttle.SetFaction(republic);
		shuttle.TryGetComp<CompKurinTradingRequests>().kurinTradeShuttle = new TradeShip(DefDatabase<TraderKindDef>.GetNamed(traderKind), republic);
		return shuttle;
	}

	/// <summary>Brings the shuttle down in the landing zone when it has cells, else on an open cell near the map's centre; in its incoming skyfaller when it has one.</summary>
	public static void LandTradingShuttle(Map map, Thing shuttle)
	{
		if (!map.areaManager.TradingShuttleLandingZone().ActiveCells.Where(c => c.Standable(map)).TryRandomElement(out IntVec3 cell))
		{
			DropCellFinder.TryFindDropSpotNear(map.Center, map, out cell, false, false);
		}
		ThingDef incoming = shuttle.TryGetComp<CompKurinTradingRequests>()?.Props.incomingSkyfaller;
		if (incoming != null)
		{
			SkyfallerMaker.SpawnSkyfaller(incoming, shuttle, cell, map);
		}
		else
		{
			GenSpawn.Spawn(shuttle, cell, map);
		}
	}
}
