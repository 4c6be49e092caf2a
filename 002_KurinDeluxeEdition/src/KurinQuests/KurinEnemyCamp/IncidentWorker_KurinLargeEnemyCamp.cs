/*
 * Creates a large enemy camp quest for the Kurin republic faction. It works like the normal camp
 * incident, but it attaches the large camp site part and uses a higher reward range. It fires only
 * if the faction exists, is not hostile, is not defeated, and a new site tile 8–16 tiles away is
 * available. The site is owned by a random industrial enemy faction. The quest comp receives the
 * reward, and the site gets an 8–12 day timeout before it joins the world. A letter then reports
 * the faction, the reward value and the item labels.
 */
using System.Collections.Generic;
using RimWorld;
using RimWorld.Planet;
using Verse;


namespace KurinDeluxeEdition.KurinQuests.KurinEnemyCamp
{
    public class IncidentWorker_KurinLargeEnemyCamp : IncidentWorker
    {
        private static readonly IntRange TimeoutDaysRange = new IntRange(8, 12);

        private static FloatRange RewardTotalMarketValueRange = new FloatRange(14000, 15000);

        private static readonly int minDist = 8;

        private static readonly int maxDist = 16;

        protected override bool CanFireNowSub(IncidentParms parms)
        {
            Faction faction = Find.FactionManager.FirstFactionOfDef(KurinDefOf.Kurin_Faction_Republic);
            Faction playerFaction = Find.FactionManager.OfPlayer;

            // This tile search only proves a tile exists now. TryExecuteWorker repeats it and can
            // still fail, and in that case the incident returns false.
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
            
            // The large camp site part takes its params from the current storyteller threat points
            // and the Kurin faction. Ownership goes to campFaction on the next line.
            site.AddPart(new SitePart(site, KurinDefOf.KurinLargeEnemyCamp_SitePart, KurinDefOf.KurinLargeEnemyCamp_SitePart.Worker.GenerateDefaultParams(StorytellerUtility.DefaultSiteThreatPointsNow(), siteTile, faction)));
            site.SetFaction(campFaction);
            ThingSetMakerParams rewardParms = default(ThingSetMakerParams);

            // A faction extension supplies its rewardRangeLargeEnemyCamp. Without the extension,
            // the reward range falls back to 14000–15000.
            DefModExtension_KurinFaction extension = faction.def.GetModExtension<DefModExtension_KurinFaction>();
            if (extension != null)
            {
                rewardParms.totalMarketValueRange = extension.rewardRangeLargeEnemyCamp;
            }
            else
            {
                rewardParms.totalMarketValueRange = RewardTotalMarketValueRange;
            }
           

            List<Thing> things = KurinDefOf.Kurin_RewardStandard.root.Generate(rewardParms);
            // The reward list handed to the quest comp is the same list whose value and labels
            // fill the letter below.
            site.GetComponent<WorldObjectCompKurinEnemyCamp>().StartQuest(faction, 15, things);
            site.GetComponent<TimeoutComp>().StartTimeout(TimeoutDaysRange.RandomInRange * GenDate.TicksPerDay);
            Find.WorldObjects.Add(site);

            Find.LetterStack.ReceiveLetter("LetterLabelKurinLargeEnemyCamp".Translate(), "LetterDescKurinLargeEnemyCamp".Translate(
                faction.Name,
                things.GetMarketValue().ToStringMoney(null),
                things.ThingsLabel(string.Empty)
            ), LetterDefOf.NeutralEvent, site);

            return true;
        }
    }
}
