// Stand-in for the AlienRace framework, not the real thing: a race def's settings, with its body addons.
using System.Collections.Generic;
using Verse;

namespace AlienRace
{
    public partial class ThingDef_AlienRace : ThingDef
    {
        public AlienSettings alienRace = new AlienSettings();
        public override float MaleProbability => alienRace.generalSettings.maleGenderProbability;
    }

    public partial class AlienSettings
    {
        public GeneralSettings generalSettings = new GeneralSettings();
    }

    public partial class GeneralSettings
    {
        public float maleGenderProbability = 0.5f;
        public AlienPartGenerator alienPartGenerator = new AlienPartGenerator();
    }

    public partial class AlienPartGenerator
    {
        public List<BodyAddon> bodyAddons = new List<BodyAddon>();

        /// <summary>A texture drawn on the pawn's body, by path.</summary>
        public partial class BodyAddon
        {
            public string path;
        }
    }
}
