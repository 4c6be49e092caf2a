// Stand-in for the host game (Verse/RimWorld), not the real thing: the psylink's level.
using UnityEngine;

namespace Verse
{
    /// <summary>A psylink whose level follows its severity.</summary>
    public partial class Hediff_Psylink : HediffWithComps
    {
        public int level = 1;

        /// <summary>Starts at the level its severity gives.</summary>
        public override void PostAdd(DamageInfo? dinfo)
        {
            base.PostAdd(dinfo);
            level = Mathf.Max(1, Mathf.RoundToInt(Severity));
        }

        public void ChangeLevel(int levelOffset)
        {
            level += levelOffset;
            Severity = level;
        }

        public void SetLevelTo(int targetLevel)
        {
            if (targetLevel != level) ChangeLevel(targetLevel - level);
        }
    }
}
