/*
 * A site part worker for a reception camp that adds nothing of its own. Its one override simply
 * calls the base quest-generation notification.
 */
using Verse;
using Verse.Grammar;
using RimWorld;
using RimWorld.Planet;
using RimWorld.QuestGen;

using System.Collections.Generic;
using AlienRace;

namespace KurinDeluxeEdition.KurinQuests.KurinReceptionCamp
{
	public class SitePartWorker_KurinReceptionCamp : SitePartWorker
	{
		public override void Notify_GeneratedByQuestGen(SitePart part, Slate slate, List<Rule> outExtraDescriptionRules, Dictionary<string, string> outExtraDescriptionConstants)
		{
			base.Notify_GeneratedByQuestGen(part, slate, outExtraDescriptionRules, outExtraDescriptionConstants);
		}
	}
}
