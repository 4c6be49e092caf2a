/*
 * Creates an enemy camp quest for the Kurin republic faction. It only fires while that faction
 * exists, is not hostile to the player and is not defeated, and while a free world tile 8–16 tiles
 * away can be found. The incident builds a site on such a tile and attaches the enemy camp site
 * part. The site is given to a random industrial enemy faction. A reward is generated, and the
 * quest comp and a timeout are started on the site before it is added to the world. A letter then
 * names the faction, the reward value and the reward items.
 */
using System.Collections.Generic;
using RimWorld;
using RimWorld.Planet;
using Verse;


namespace KurinDeluxeEdition.KurinQuests.KurinEnemyCamp
{
    public class IncidentWorker_KurinEnemyCamp : IncidentWorker
    {
        private static readonly IntRange TimeoutDaysRange = new IntRange(8, 12);

        private static FloatRange RewardTotalMarketValueRange = new FloatRange(6000, 6500);


        private static readonly int minDist = 8;

        private static readonly int maxDist = 16;

        protected override bool CanFireNowSub(IncidentParms parms)
        {
            Faction faction = Find.FactionManager.FirstFactionOfDef(KurinDefOf.Kurin_Faction_Republic);
            Faction playerFaction = Find.FactionManager.OfPlayer;

            // The cheap faction checks run first and short-circuit the tile search. The tile found
            // here is discarded, and TryExecuteWorker searches again, so the tile it uses may
            // differ.
            return ((faction != null && !faction.HostileTo(playerFaction) && !faction.defeated) && base.CanFireNowSub(parms)) && TileFinder.TryFindNewSiteTile(out _, minDist, maxDist, false, TileFinderMode.Random, -1, false);
        }

        protected override bool TryExecuteWorker(IncidentParms parms)
        {
            if (!TileFinder.TryFindNewSiteTile(out int siteTile, minDist, maxDist, false, TileFinderMode.Random, -1, false))
            {
                return false;
            }
            Faction faction = Find.FactionManager.FirstFactionOfDef(KurinDefOf.Kurin_Faction_Republic);
            Faction campFaction = Find.FactionManager.RandomEnemyFaction(false, false, false, TechLevel.Industrial);
            Site site = (WorldObjectMaker.MakeWorldObject(KurinDefOf.KurinEnemyCamp_WorldObject) as Site);
            site.Tile = siteTile;
            
            // The site part's default params are generated for the Kurin faction, with threat
            // points taken from the storyteller at this moment. The site itself belongs to
            // campFaction.
            site.AddPart(new SitePart(site, KurinDefOf.KurinEnemyCamp_SitePart, KurinDefOf.KurinEnemyCamp_SitePart.Worker.GenerateDefaultParams(StorytellerUtility.DefaultSiteThreatPointsNow(), siteTile, faction)));
            site.SetFaction(campFaction);
            ThingSetMakerParams rewardParms = default(ThingSetMakerParams);

            // A DefModExtension_KurinFaction on the faction def overrides the default reward value
            // range of 6000–6500.
            DefModExtension_KurinFaction extension = faction.def.GetModExtension<DefModExtension_KurinFaction>();
            if (extension != null)
            {
                rewardParms.totalMarketValueRange = extension.rewardRangeEnemyCamp;
            }
            else
            {
                rewardParms.totalMarketValueRange = RewardTotalMarketValueRange;
            }

            List<Thing> things = KurinDefOf.Kurin_RewardStandard.root.Generate(rewardParms);
            site.GetComponent<WorldObjectCompKurinEnemyCamp>().StartQuest(faction, 15, things);
            // The timeout is a whole number of days converted to ticks. For example, a roll of 10
            // gives 10 × 60000 = 600000 ticks.
            site.GetComponent<TimeoutComp>().StartTimeout(TimeoutDaysRange.RandomInRange * GenDate.TicksPerDay);
            // The site joins the world only after its quest and timeout comps are started.
            Find.WorldObjects.Add(site);

            Find.LetterStack.ReceiveLetter("LetterLabelKurinEnemyCamp".Translate(), "LetterDescKurinEnemyCamp".Translate(
                faction.Name,
                things.GetMarketValue().ToStringMoney(null),
                things.ThingsLabel(string.Empty)
            ), LetterDefOf.NeutralEvent, site);


            

            return true;
        }
    }
}
