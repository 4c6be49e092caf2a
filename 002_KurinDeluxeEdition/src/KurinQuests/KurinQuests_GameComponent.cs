using Verse;

namespace KurinDeluxeEdition.KurinQuests
{
    /// <summary>
    /// The Republic's request cooldowns, kept with each game: the absolute tick until which each
    /// kind of request stays disabled.
    /// </summary>
    public class KurinQuests_GameComponent : GameComponent
    {
        public int kurinQuestRequestDisabledUntil;

        public int kurinSupportRequestDisabledUntil;

        public int kurinShuttleRequestDisabledUntil;

        /// <summary>
        /// The current game's component.
        /// </summary>
        public static KurinQuests_GameComponent State => Current.Game.GetComponent<KurinQuests_GameComponent>();

        public KurinQuests_GameComponent(Game game)
        {
        }

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref kurinQuestRequestDisabledUntil, "kurinQuestRequestDisabledUntil", 0);
            Scribe_Values.Look(ref kurinSupportRequestDisabledUntil, "kurinSupportRequestDisabledUntil", 0);
            Scribe_Values.Look(ref kurinShuttleRequestDisabledUntil, "kurinShuttleRequestDisabledUntil", 0);
        }
    }
}
