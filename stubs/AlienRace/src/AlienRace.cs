// Stand-in for the AlienRace framework, not the real thing: only what the parts call.
using RimWorld;

namespace AlienRace
{
    public partial class AlienBackstoryDef : BackstoryDef { }
}
