// Stand-in for the host game (Verse/RimWorld), not the real thing: recipe workers, bills, mutants, genes, hair and tattoos.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RimWorld;

namespace Verse
{
    public partial class RecipeDef
    {
        public Type workerClass = typeof(RecipeWorker);
        private RecipeWorker workerInt;
        public RecipeWorker Worker
        {
            get
            {
                if (workerInt == null) { workerInt = (RecipeWorker)Activator.CreateInstance(workerClass); workerInt.recipe = this; }
                return workerInt;
            }
        }
    }

    public partial class RecipeWorker
    {
        public RecipeDef recipe;
        public virtual bool AvailableOnNow(Thing thing, BodyPartRecord part = null) => true;
        public virtual void ApplyOnPawn(Pawn pawn, BodyPartRecord part, Pawn billDoer, List<Thing> ingredients, Bill bill) { }
    }

    public partial class Pawn
    {
        public Pawn_MutantTracker mutant;
        public Pawn_StyleTracker style;
        public bool IsMutant => mutant != null;
    }
}

namespace RimWorld
{
    using Verse;

    public partial class Bill { }

    public partial class MutantDef : Def
    {
        public HediffDef givesHediff;
    }

    /// <summary>A pawn's mutation; reverting it takes off the hediff the mutation gives.</summary>
    public partial class Pawn_MutantTracker
    {
        public Pawn pawn;
        public MutantDef Def;
        public Pawn_MutantTracker(Pawn pawn, MutantDef def) { this.pawn = pawn; Def = def; }
        /// <summary>
        /// Only removes those hediffs and leaves pawn.mutant set, so IsMutant stays true;
        /// RimWorld's revert does far more.
        /// </summary>
        public void Revert(bool isUnnatural = false)
        {
            foreach (var h in pawn.health.hediffSet.hediffs.Where(h => h.def == Def.givesHediff).ToList()) pawn.health.RemoveHediff(h);
        }
    }

    public partial class TattooDef : Def { }

    public partial class Pawn_StyleTracker
    {
        public TattooDef BodyTattoo, FaceTattoo;
    }

    [DefOf]
    public static partial class HairDefOf
    {
        public static HairDef Bald;
    }

    public partial class Pawn_GeneTracker
    {
        public readonly List<GeneDef> genes = new List<GeneDef>();
        public GeneDef GetMelaninGene() => genes.FirstOrDefault(g => g.skinColorBase.HasValue);
        public GeneDef GetHairColorGene() => genes.FirstOrDefault(g => g.hairColorOverride.HasValue);
        public void Reset() => genes.Clear();
    }
}

namespace Verse
{
    public partial class GeneDef
    {
        public Color? skinColorBase;
        public Color? hairColorOverride;
    }
}
