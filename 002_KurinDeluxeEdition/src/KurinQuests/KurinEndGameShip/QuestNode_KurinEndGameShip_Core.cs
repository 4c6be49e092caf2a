/*
 * Builds the Kurin end-game ship quest, but only when the Kurin Republic faction exists and is not
 * hostile to the player. Accepting requires an alliance with that faction. A subquest generator
 * then runs the child scripts of this quest's root one after another. Its completion signal sends
 * a letter and ends the quest in success with a single reward choice of the ship. The quest fails
 * if the faction turns hostile or is defeated.
 */
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using RimWorld.Planet;
using RimWorld.QuestGen;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinEndGameShip;

public class QuestNode_KurinEndGameShip_Core : QuestNode
{
    private Faction factionRepublic => Find.FactionManager.FirstFactionOfDef(KurinDefOf.Kurin_Faction_Republic);

    protected override void RunInt()
    {
        var faction = Find.FactionManager.FirstFactionOfDef(KurinDefOf.Kurin_Faction_Republic);
        var asker = Find.FactionManager.FirstFactionOfDef(KurinDefOf.Kurin_Faction_Republic).leader;
        var ofPlayer = Find.FactionManager.OfPlayer;
        // Without a present, non-hostile Republic the node returns before adding any parts.
        if (faction == null || faction.HostileTo(ofPlayer))
        {
            return;
        }

        var quest = QuestGen.quest;
        var slate = QuestGen.slate;
        var map = QuestGen_Get.GetMap();
        // Stores world-level threat points under "points" on the slate.
        slate.Set("points",
            StorytellerUtility.DefaultThreatPointsNow(Find.World));
        var inSignalCompleted = QuestGen.GenerateNewSignal("SubquestsCompleted");
        var inSignalBecameHostile =
            QuestGenUtility.HardcodedSignalWithQuestID("faction.BecameHostileToPlayer");
        var inSignalFactionDefeat = QuestGenUtility.HardcodedSignalWithQuestID("faction.Defeated");
        quest.AddPart(new QuestPart_RequirementsToAcceptFactionRelation
        {
            otherFaction = factionRepublic,
            relationKind = FactionRelationKind.Ally
        });
        // Enabled by the slate's "inSignal". It starts a subquest every 120000–150000 ticks (2 to
        // 2.5 in-game days at 60000 ticks per day) until 24 have succeeded, then sends
        // inSignalCompleted.
        var questPart_SubquestGenerator = new QuestPart_SubquestGenerator_KurinEndGameShip
        {
            inSignalEnable = QuestGen.slate.Get<string>("inSignal"),
            interval = new IntRange(120000, 150000),
            expiryInfoPartKey = "KurinEndGameShipQuestsCompleted",
            maxSuccessfulSubquests = 24,
            useMapParentThreatPoints = map?.Parent
        };
        questPart_SubquestGenerator.subquestDefs.AddRange(GetAllSubquests(QuestGen.Root));
        questPart_SubquestGenerator.outSignalsCompleted.Add(inSignalCompleted);
        quest.AddPart(questPart_SubquestGenerator);
        
        var questPartChoice = new QuestPart_Choice();
        var choice = new QuestPart_Choice.Choice();
        choice.rewards.Add(new Reward_KurinEndGameShip());
        questPartChoice.choices.Add(choice);
        QuestGen.quest.AddPart(questPartChoice);
        
        slate.Set("faction", faction);
        slate.Set("asker", asker);
        QuestGen_Misc.Letter(quest, KurinDefOf.KurinEndGameShip_GiveEndGameShip,
            inSignalCompleted, label: "LetterLabelKurinEndGameShip".Translate(),
            text: "LetterDescKurinEndGameShip".Translate());
        // With OngoingOnly, the completion signal ends the quest only while it is still running.
        QuestGen_End.End(quest, QuestEndOutcome.Success, signal: inSignalCompleted, signalListenMode: QuestPart.SignalListenMode.OngoingOnly);
        QuestGen_End.End(quest, QuestEndOutcome.Fail, signal: inSignalBecameHostile);
        QuestGen_End.End(quest, QuestEndOutcome.Fail, signal: inSignalFactionDefeat);
    }

    /// <summary>
    /// Matches every loaded QuestScriptDef whose epicParent is the given root script; an empty
    /// result leaves the generator with no subquests.
    /// </summary>
    private IEnumerable<QuestScriptDef> GetAllSubquests(QuestScriptDef parent)
    {
        return from q in DefDatabase<QuestScriptDef>.AllDefs
            where q.epicParent == parent
            select q;
    }

    protected override bool TestRunInt(Slate slate)
    {
        var faction = Find.FactionManager.FirstFactionOfDef(KurinDefOf.Kurin_Faction_Republic);
        var ofPlayer = Find.FactionManager.OfPlayer;
        // Applies the same faction check as RunInt and also requires at least one child subquest
        // def to exist.
        return faction != null && !faction.HostileTo(ofPlayer) && GetAllSubquests(QuestGen.Root).Any();
    }
}
