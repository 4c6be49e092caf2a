// Stand-in for the host game (RimWorld), not the real thing: an ideo's precepts, and the precept workers that offer things for them.
using System;
using System.Collections.Generic;
using Verse;

namespace RimWorld
{
    public partial class Ideo
    {
        public List<Precept> precepts = new List<Precept>();
        public List<Precept> PreceptsListForReading => precepts;
    }

    public partial class Precept
    {
        public PreceptDef def;
    }

    /// <summary>A precept about one animal.</summary>
    public partial class Precept_Animal : Precept
    {
        public ThingDef ThingDef;
    }

    public partial class PreceptDef
    {
        public Type workerClass = typeof(PreceptWorker);
        private PreceptWorker workerInt;
        public PreceptWorker Worker => workerInt ??= (PreceptWorker)Activator.CreateInstance(workerClass);
    }

    public partial class PreceptThingChance
    {
        public ThingDef def;
        public float chance;
    }

    /// <summary>Which things a precept may be about.</summary>
    public partial class PreceptWorker
    {
        public virtual IEnumerable<PreceptThingChance> ThingDefs { get { yield break; } }
        public virtual AcceptanceReport CanUse(ThingDef def, Ideo ideo, FactionDef generatingFor) => true;
    }
}

namespace Verse
{
    using RimWorld;

    public partial class ThingDef
    {
        public List<WeaponClassDef> weaponClasses;
    }
}
