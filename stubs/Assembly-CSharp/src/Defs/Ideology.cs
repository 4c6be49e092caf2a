// Stand-in for the host game (RimWorld), not the real thing: what a meme requires of an ideology's precepts.
using System.Collections.Generic;

namespace RimWorld
{
    public partial class MemeDef
    {
        public List<List<PreceptDef>> requireOne = new List<List<PreceptDef>>();
    }
}
