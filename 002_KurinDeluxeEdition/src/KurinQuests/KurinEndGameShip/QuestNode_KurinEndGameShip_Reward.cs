/*
 * Adds to the quest being generated a choice part with a single option, and that option's only
 * reward is the Kurin end-game ship reward.
 */
using RimWorld;
using RimWorld.QuestGen;

namespace KurinDeluxeEdition.KurinQuests.KurinEndGameShip
{
    public class QuestNode_KurinEndGameShip_Reward : QuestNode
    {
        protected override bool TestRunInt(Slate slate)
        {
            // Test runs always succeed, so this node never blocks quest generation.
            return true;
        }

        protected override void RunInt()
        {
            var choice = new QuestPart_Choice();
            var newChoice = new QuestPart_Choice.Choice();
            newChoice.rewards.Add(new Reward_KurinEndGameShip());
            choice.choices.Add(newChoice);
            QuestGen.quest.AddPart(choice);
        }
    }
}
