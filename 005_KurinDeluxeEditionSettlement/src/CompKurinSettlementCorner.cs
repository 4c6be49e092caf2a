/*
 * Every 600 ticks, while the republic faction exists and is not defeated, this comp starts a
 * one-day Kurin_Settlement_Defence condition on its parent's map. It does so only when that map
 * belongs to the republic and the condition is not already active there.
 */
using KurinDeluxeEdition;
using RimWorld;
using Verse;

namespace KurinDeluxeEditionSettlement;

public class CompKurinSettlementCorner : ThingComp
{
	/// <summary>
	/// The faction is looked up once, when the comp is constructed, and this comp never refreshes
	/// it afterwards.
	/// </summary>
	public Faction factionRepublic = Find.FactionManager.FirstFactionOfDef(KurinDefOf.Kurin_Faction_Republic);

	public virtual bool KurinsPresent
	{
		get
		{
			if (factionRepublic != null && !factionRepublic.defeated)
			{
				return true;
			}
			return false;
		}
	}

	public override void PostPostMake()
	{
		base.PostPostMake();
	}

	public override void CompTick()
	{
		if (Find.TickManager.TicksGame % 600 != 0)
		{
			return;
		}
		if (KurinsPresent)
		{
			var map = parent.Map;
			if (map != null && map.ParentFaction == factionRepublic && !map.GameConditionManager.ConditionIsActive(GameConditionDef.Named("Kurin_Settlement_Defence")))
			{
				GenerateCondition(map, GameConditionDef.Named("Kurin_Settlement_Defence"), 1);
			}
		}
	}

	public void GenerateCondition(Map map, GameConditionDef conditionDef, int days)
	{
		if (!map.GameConditionManager.ConditionIsActive(conditionDef))
		{
			// One day is GenDate.TicksPerDay ticks, so with 60000 ticks per day, days 1 gives a
			// 60000-tick condition.
			var duration = (int)((float)days * GenDate.TicksPerDay);
			var gameCondition = GameConditionMaker.MakeCondition(conditionDef, duration);
			map.GameConditionManager.RegisterCondition(gameCondition);
		}
	}
}
