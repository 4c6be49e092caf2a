// Stand-in for the AlienRace framework, not the real thing: the race def class.
using Verse;

namespace AlienRace
{
    public partial class ThingDef_AlienRace : ThingDef { }
}
