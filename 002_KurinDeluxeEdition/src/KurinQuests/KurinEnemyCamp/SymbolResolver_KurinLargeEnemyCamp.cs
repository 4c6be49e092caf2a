/*
 * Generates the larger camp with the same faction choice and settlement minimums as the small
 * camp, but with nine edge turrets. Six more turrets go one cell inside the base rect, and two
 * further symbols work on a rect grown 12 cells on each side. All symbols go on BaseGen's
 * last-in-first-out symbol stack. The two outer-rect symbols pushed last are resolved first, then
 * the settlement, then the turrets pushed before it.
 */
using System.Linq;
using RimWorld;
using RimWorld.BaseGen;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinEnemyCamp;

public class SymbolResolver_KurinLargeEnemyCamp : SymbolResolver
{
    public override bool CanResolve(ResolveParams rp)
    {
        return base.CanResolve(rp);
    }

    public override void Resolve(ResolveParams rp)
    {
        rp.faction = rp.faction ?? Find.FactionManager.RandomEnemyFaction();
        var campFaction = BaseGen.globalSettings.map.ParentFaction ?? FindEnemyFaction(rp.faction);
        var resolveParams = rp;
        resolveParams.edgeDefenseWidth = 4;
        resolveParams.edgeDefenseTurretsCount = 9;
        resolveParams.edgeDefenseMortarsCount = 3;
        resolveParams.faction = campFaction;
        BaseGen.globalSettings.minBuildings = 1;
        BaseGen.globalSettings.minBarracks = 1;
        if (campFaction != null && campFaction == Faction.OfEmpire)
        {
            BaseGen.globalSettings.minThroneRooms = 1;
            BaseGen.globalSettings.minLandingPads = 1;
        }

        var resolveParams2 = rp;
        // Each extra turret request targets the base rect shrunk by one cell; for a 40x40 rect
        // that is 38x38, so the turrets sit just inside the settlement's outer edge.
        resolveParams2.rect = resolveParams.rect.ContractedBy(1);
        resolveParams2.singleThingDef = ThingDef.Named("Turret_Autocannon");
        // Only this one of the six turret requests sets edgeThingAvoidOtherEdgeThings, and ??=
        // keeps any value already passed in through rp.
        resolveParams2.edgeThingAvoidOtherEdgeThings ??= true;
        var resolveParams3 = rp;
        resolveParams3.rect = resolveParams.rect.ContractedBy(1);
        resolveParams3.singleThingDef = ThingDef.Named("Turret_Autocannon");
        var resolveParams4 = rp;
        resolveParams4.rect = resolveParams.rect.ContractedBy(1);
        resolveParams4.singleThingDef = ThingDef.Named("Turret_Autocannon");
        var resolveParams5 = rp;
        resolveParams5.rect = resolveParams.rect.ContractedBy(1);
        resolveParams5.singleThingDef = ThingDef.Named("Turret_Sniper");
        var resolveParams6 = rp;
        resolveParams6.rect = resolveParams.rect.ContractedBy(1);
        resolveParams6.singleThingDef = ThingDef.Named("Turret_Sniper");
        var resolveParams7 = rp;
        resolveParams7.rect = resolveParams.rect.ContractedBy(1);
        resolveParams7.singleThingDef = ThingDef.Named("Turret_Sniper");
        var resolveParams8 = rp;
        // A negative contraction grows the rect: a 40x40 base rect becomes 64x64, giving the two
        // outer symbols a 12-cell ring around the settlement.
        resolveParams8.rect = resolveParams.rect.ContractedBy(-12);
        resolveParams2.faction = campFaction;
        resolveParams3.faction = campFaction;
        resolveParams4.faction = campFaction;
        resolveParams5.faction = campFaction;
        resolveParams6.faction = campFaction;
        resolveParams7.faction = campFaction;
        resolveParams8.faction = campFaction;
        // Three autocannon and three sniper turret requests are pushed before the settlement, so
        // they pop after it and are resolved once the settlement has been laid out.
        BaseGen.symbolStack.Push("edgeThing", resolveParams2);
        BaseGen.symbolStack.Push("edgeThing", resolveParams3);
        BaseGen.symbolStack.Push("edgeThing", resolveParams4);
        BaseGen.symbolStack.Push("edgeThing", resolveParams5);
        BaseGen.symbolStack.Push("edgeThing", resolveParams6);
        BaseGen.symbolStack.Push("edgeThing", resolveParams7);
        BaseGen.symbolStack.Push("settlement", resolveParams);
        // Both outer symbols share resolveParams8; the one pushed last on the next line is
        // resolved before this one.
        BaseGen.symbolStack.Push("symbolResolverKurinLargeEnemyCampIED", resolveParams8);
        BaseGen.symbolStack.Push("symbolResolverKurinLargeEnemyCampWalls", resolveParams8);
    }

    public Faction FindEnemyFaction(Faction prisonerFaction)
    {
        // Find all factions that are not the player's faction, not hidden, not defeated, are human-like, and are hostile to the player
        Find.FactionManager.AllFactionsVisible.Where(x => !x.IsPlayer && !x.def.hidden && !x.defeated && x.def.humanlikeFaction && x.HostileTo(Faction.OfPlayer) && x.HostileTo(prisonerFaction)).TryRandomElement(out var enemyFaction);

        // If no suitable faction is found, return a random human-like enemy faction of at least industrial tech level
        return enemyFaction ?? Find.FactionManager.RandomEnemyFaction(allowNonHumanlike: false, minTechLevel: TechLevel.Industrial);
    }
}
