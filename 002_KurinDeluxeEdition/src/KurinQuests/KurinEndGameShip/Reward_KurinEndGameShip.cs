/*
 * Defines a fixed quest reward that only shows a translated label, a star icon and a translated
 * description in the quest's reward stack. Its two generator hooks throw. It therefore works only
 * when it is added directly as an option, as the reward quest node does, and not when the rewards
 * generator builds it from a value.
 */
using System.Collections.Generic;
using UnityEngine;
using Verse;
using RimWorld;
using Verse.Grammar;
using static Verse.GenUI;

namespace KurinDeluxeEdition.KurinQuests.KurinEndGameShip
{
    [StaticConstructorOnStartup]
    public class Reward_KurinEndGameShip : Reward
    {
        /// <summary>
        /// The StaticConstructorOnStartup attribute makes this texture load once at game startup.
        /// </summary>
        private static readonly Texture2D Icon = ContentFinder<Texture2D>.Get("UI/Icons/Stars");

        public override IEnumerable<AnonymousStackElement> StackElements
        {
            get
            {
                // The tooltip is built lazily from GetDescription with default parms, which it
                // ignores.
                yield return QuestPartUtility.GetStandardRewardStackElement("KurinEndGameShipReward".Translate(), Icon, () => GetDescription(default).CapitalizeFirst() + ".");
            }
        }

        public override void InitFromValue(float rewardValue, RewardsGeneratorParams parms, out float valueActuallyUsed)
        {
            throw new System.NotSupportedException();
        }

        public override IEnumerable<QuestPart> GenerateQuestParts(int index, RewardsGeneratorParams parms, string customLetterLabel, string customLetterText, RulePack customLetterLabelRules, RulePack customLetterTextRules)
        {
            throw new System.NotSupportedException();
        }

        public override string GetDescription(RewardsGeneratorParams parms)
        {
            return "KurinEndGameShipRewardDesc".Translate().Resolve();
        }
    }
}
