// Stand-in for the host game (RimWorld), not the real thing: the effect comps of a usable item.
using Verse;

namespace RimWorld
{
    public partial class CompProperties_UseEffect : CompProperties { }

    /// <summary>What using the item does; the host calls DoEffect on each of the item's use effects when a pawn uses it.</summary>
    public partial class CompUseEffect : ThingComp
    {
        public virtual void DoEffect(Pawn usedBy) { }
    }

    public partial class CompProperties_Usable : CompProperties { }

    /// <summary>Makes the item usable: a pawn using it runs each of its use effects.</summary>
    public partial class CompUsable : ThingComp
    {
        public void UsedBy(Pawn p)
        {
            foreach (var effect in parent.GetComps<CompUseEffect>()) effect.DoEffect(p);
        }
    }
}
