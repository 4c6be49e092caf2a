/*
 * Checks how the endgame's subquests end: the enemy camp stays ongoing until its last defender is
 * downed, and the reception camp succeeds when its map is removed. Offer builds a quest from a
 * named script, accepts it and takes the newest site; Visit generates that site's map. A tick
 * after each change lets quest state update before it is checked.
 */
using System.Linq;
using RimWorld;
using RimWorld.Planet;
using RimWorld.QuestGen;
using Verse;
using Xunit;

namespace KurinDeluxeEdition.Tests
{
    /// <summary>How the endgame's subquests end.</summary>
    [Collection("Game")]
    public class EndgameSubquestTests
    {
        /// <summary>A new quest of the script, accepted by the player, and the site it made.</summary>
        private static (Quest quest, Site site) Offer(string script)
        {
            var quest = QuestUtility.GenerateQuestAndMakeAvailable(DefDatabase<QuestScriptDef>.GetNamed(script), new Slate());
            quest.Accept(null);
            // Taking the last site assumes the accepted quest's site was the most recently added
            // one.
            return (quest, Find.WorldObjects.Sites.Last());
        }

        /// <summary>The player's visit: the site's map, generated.</summary>
        private static Map Visit(Site site) => MapGenerator.GenerateMap(new IntVec3(60, 1, 60), site, DefDatabase<MapGeneratorDef>.GetNamed("Encounter"));

        [Fact]
        public void EnemyCampSubquestEndsOnlyWhenItsLastDefenderFallsAndTheReceptionCampWhenThePlayerLeaves()
        {
            TestGame.NewGame();
            TestGame.NewMap();
            var (camp, campSite) = Offer("KurinQuest_EndGameQuest_EnemyCamp");
            // Generating and removing the camp map before any defender falls shows that a visit
            // alone does not end the quest.
            Current.Game.DeinitAndRemoveMap(Visit(campSite), false);
            TestGame.Tick(1);
            Assert.Equal(QuestState.Ongoing, camp.State);

            // Visiting again builds a fresh map, and the defenders are read from it.
            var defenders = Visit(campSite).mapPawns.SpawnedPawnsInFaction(campSite.Faction);
            Assert.True(defenders.Count > 1);
            foreach (var defender in defenders.Skip(1)) defender.Kill(null);
            TestGame.Tick(1);
            Assert.Equal(QuestState.Ongoing, camp.State);
            // The last defender is downed rather than killed, so downing counts as falling.
            defenders[0].health.Downed = true;
            TestGame.Tick(1);
            Assert.Equal(QuestState.EndedSuccess, camp.State);

            var (reception, receptionSite) = Offer("KurinQuest_EndGameQuest_ReceptionCamp");
            var map = Visit(receptionSite);
            TestGame.Tick(1);
            Assert.Equal(QuestState.Ongoing, reception.State);
            Current.Game.DeinitAndRemoveMap(map, false);
            // No tick is run here, so removing the map ends the reception quest at once.
            Assert.Equal(QuestState.EndedSuccess, reception.State);
            Assert.Empty(Log.errors);
        }
    }
}
