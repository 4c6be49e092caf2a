using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.Planet;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinEnemyCamp;

/// <summary>
/// The camp's quest: once the site's map holds no more hostile pawns able to fight, the rewards are dropped to the player
/// there and the giving faction's goodwill rises by the amount, once.
/// </summary>
public class WorldObjectCompKurinEnemyCamp : WorldObjectComp
{
    private bool active;
    private Faction requestingFaction;
    private int goodwill;
    private List<Thing> rewards = new List<Thing>();

    public void StartQuest(Faction faction, int goodwill, List<Thing> rewards)
    {
        requestingFaction = faction;
        this.goodwill = goodwill;
        this.rewards = rewards;
        active = true;
    }

    public override void CompTick()
    {
        if (!active || parent is not MapParent { HasMap: true } mapParent) return;
        var map = mapParent.Map;
        if (map.mapPawns.AllPawnsSpawned.Any(p => !p.Downed && p.HostileTo(Faction.OfPlayer))) return;
        active = false;
        var dropCenter = map.mapPawns.FreeColonistsSpawned.FirstOrDefault()?.Position ?? map.Center;
        DropPodUtility.DropThingsNear(dropCenter, map, rewards);
        rewards.Clear();
        requestingFaction.TryAffectGoodwillWith(Faction.OfPlayer, goodwill);
    }

    public override void PostExposeData()
    {
        base.PostExposeData();
        Scribe_Values.Look(ref active, "active");
        Scribe_References.Look(ref requestingFaction, "requestingFaction");
        Scribe_Values.Look(ref goodwill, "goodwill");
        Scribe_Collections.Look(ref rewards, "rewards", LookMode.Deep);
    }
}
