/*
 * Shows a quest letter that right-click cannot dismiss. Its accept option generates and announces
 * the ship-escape quest, then removes the letter. The letter appears in the stack only while it is
 * tied to a quest, and a second option opens that quest in the quests tab when it is not hidden.
 */
using System.Collections.Generic;
using RimWorld;
using RimWorld.QuestGen;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinEndGameShip;

public class ChoiceLetter_GiveEndGameShip : ChoiceLetter
{
    /// <summary>
    /// Right-click dismissal is turned off, so the player has to use the accept option, which
    /// removes the letter itself.
    /// </summary>
    public override bool CanDismissWithRightClick => false;

    public override bool CanShowInLetterStack
    {
        get
        {
            if (!base.CanShowInLetterStack)
                return false;
            return quest != null;
        }
    }

    /// <summary>
    /// Puts the world's current default threat points into a fresh slate under "points", generates
    /// the quest script with that name from it, makes the quest available and sends the
    /// quest-available letter.
    /// </summary>
    private static void GenerateKurinQuest(string name)
    {
        Slate slate = new Slate();
        slate.Set("points", StorytellerUtility.DefaultThreatPointsNow(Find.World));
        QuestUtility.SendLetterQuestAvailable(QuestUtility.GenerateQuestAndMakeAvailable(DefDatabase<QuestScriptDef>.GetNamed(name), slate));
    }

    private DiaOption Option_Accept
    {
        get
        {
            DiaOption diaOption = new DiaOption("KurinEndGameShipAcceptButton".Translate())
            {
                action = delegate
                {
                    // The quest is generated only while the letter may show, which needs a linked
                    // quest; the letter is removed in either case.
                    if (CanShowInLetterStack)
                    {
                        GenerateKurinQuest("KurinQuest_EndGameQuest_ShipEscape");
                    }

                    Find.LetterStack.RemoveLetter(this);
                },
                resolveTree = true
            };
            return diaOption;
        }
    }

    public override IEnumerable<DiaOption> Choices
    {
        get
        {
            // Archived letters offer no accept option, so reopening one from the archive cannot
            // generate the quest again.
            if (!ArchivedOnly)
            {
                yield return Option_Accept;
            }

            if (quest != null && !quest.hidden)
            {
                yield return Option_ViewInQuestsTab("ViewRelatedQuest", true);
            }
        }
    }

    public override void ExposeData()
    {
        base.ExposeData();
    }
}
