/*
 * Builds a hostile camp map by choosing the owning faction and pushing one "settlement" symbol
 * with fixed edge-defense counts. The map's parent faction owns the camp if it has one. Otherwise
 * FindEnemyFaction picks a visible humanlike faction hostile to both the player and rp.faction.
 * The BaseGen.globalSettings minimums are written before the push.
 */
using System.Linq;
using RimWorld;
using RimWorld.BaseGen;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinEnemyCamp;

public class SymbolResolver_KurinEnemyCamp : SymbolResolver
{
    public override bool CanResolve(ResolveParams rp)
    {
        return base.CanResolve(rp);
    }

    public override void Resolve(ResolveParams rp)
    {
        // rp.faction is filled first because FindEnemyFaction tests hostility against it.
        rp.faction = rp.faction ?? Find.FactionManager.RandomEnemyFaction();
        var campFaction = BaseGen.globalSettings.map.ParentFaction ?? FindEnemyFaction(rp.faction);

        var resolveParams = rp;
        resolveParams.edgeDefenseWidth = 4;
        resolveParams.edgeDefenseTurretsCount = 6;
        resolveParams.edgeDefenseMortarsCount = 3;
        resolveParams.faction = campFaction;
        BaseGen.globalSettings.minBuildings = 1;
        BaseGen.globalSettings.minBarracks = 1;
        if (campFaction != null && campFaction == Faction.OfEmpire)
        {
            BaseGen.globalSettings.minThroneRooms = 1;
            BaseGen.globalSettings.minLandingPads = 1;
        }

        BaseGen.symbolStack.Push("settlement", resolveParams);
    }

    public Faction FindEnemyFaction(Faction prisonerFaction)
    {
        // TryRandomElement leaves enemyFaction null when no faction passes every filter, which
        // triggers the fallback below.
        Find.FactionManager.AllFactionsVisible.Where(x => !x.IsPlayer && !x.def.hidden && !x.defeated && x.def.humanlikeFaction && x.HostileTo(Faction.OfPlayer) && x.HostileTo(prisonerFaction)).TryRandomElement(out var enemyFaction);

        if(enemyFaction == null)
        {
            enemyFaction = Find.FactionManager.RandomEnemyFaction(allowNonHumanlike: false, minTechLevel: TechLevel.Industrial);
        }

        return enemyFaction;
    }
}
