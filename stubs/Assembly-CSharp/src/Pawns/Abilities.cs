// Stand-in for the host game (RimWorld/Verse), not the real thing: abilities and their effect comps, social stats, motes.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Verse;

namespace RimWorld
{
    public partial class AbilityDef : Def
    {
        public List<AbilityCompProperties> comps = new List<AbilityCompProperties>();
    }

    public partial class AbilityCompProperties
    {
        public Type compClass;
    }

    public partial class CompProperties_AbilityEffect : AbilityCompProperties { }

    public abstract partial class AbilityComp
    {
        public Ability parent;
        public AbilityCompProperties props;
        public virtual void Initialize(AbilityCompProperties props) => this.props = props;
        public virtual bool GizmoDisabled(out string reason) { reason = null; return false; }
    }

    public partial class CompAbilityEffect : AbilityComp
    {
        public CompProperties_AbilityEffect Props => (CompProperties_AbilityEffect)props;
        public virtual void Apply(LocalTargetInfo target, LocalTargetInfo dest) { }
        public virtual bool Valid(LocalTargetInfo target, bool throwMessages = false) => true;
    }

    /// <summary>A pawn's ability: its comps made from the def; activating it applies each effect comp.</summary>
    public partial class Ability
    {
        public Pawn pawn;
        public AbilityDef def;
        public List<AbilityComp> comps = new List<AbilityComp>();

        public Ability(Pawn pawn, AbilityDef def)
        {
            this.pawn = pawn; this.def = def;
            foreach (var p in def.comps)
            {
                var comp = (AbilityComp)Activator.CreateInstance(p.compClass);
                comp.parent = this;
                comp.Initialize(p);
                comps.Add(comp);
            }
        }

        public IEnumerable<CompAbilityEffect> EffectComps => comps.OfType<CompAbilityEffect>();

        public bool GizmoDisabled(out string reason)
        {
            // Only the comps are asked here; RimWorld's GizmoDisabled also refuses an ability that
            // is on cooldown or whose pawn cannot use it now.
            foreach (var c in comps)
                if (c.GizmoDisabled(out reason)) return true;
            reason = null;
            return false;
        }

        /// <summary>
        /// Only the effect comps are applied here, and the method always returns true; RimWorld's
        /// Activate also starts the ability's cooldown.
        /// </summary>
        public bool Activate(LocalTargetInfo target, LocalTargetInfo dest)
        {
            foreach (var c in EffectComps) c.Apply(target, dest);
            return true;
        }
    }

    public partial class Pawn_AbilityTracker
    {
        public Pawn pawn;
        public List<Ability> abilities = new List<Ability>();
        public Pawn_AbilityTracker(Pawn pawn) { this.pawn = pawn; }
        public void GainAbility(AbilityDef def) => abilities.Add(new Ability(pawn, def));
    }

    [DefOf]
    public static partial class SkillDefOf
    {
        public static SkillDef Social;
    }

    public static partial class StatDefOf
    {
        public static StatDef SocialImpact;
        public static StatDef NegotiationAbility;
    }

    public static partial class ThingDefOf
    {
        public static ThingDef Mote_ResurrectFlash;
    }
}

namespace Verse
{
    using RimWorld;

    public partial class Pawn
    {
        public Pawn_AbilityTracker abilities;
    }

    [DefOf]
    public static partial class PawnCapacityDefOf
    {
        public static PawnCapacityDef Talking;
        public static PawnCapacityDef Consciousness;
    }

    public partial class SoundDef
    {
        public static SoundDef Named(string defName) => DefDatabase<SoundDef>.GetNamed(defName);
    }

    public partial struct NamedArgument
    {
        public static implicit operator NamedArgument(Thing t) => new NamedArgument(t, null);
    }

    public partial class Mote : Thing { }

    public static partial class MoteMaker
    {
        /// <summary>Floating text: draws nothing.</summary>
        public static void ThrowText(Vector3 loc, Map map, string text, float timeBeforeStartFadeout = -1f) { }

        /// <summary>Makes the mote and puts it on the thing's cell.</summary>
        public static Mote MakeAttachedOverlay(Thing thing, ThingDef moteDef, Vector3 offset, float scale = 1f, float solidTimeOverride = -1f)
        {
            // The offset, scale and solidTimeOverride arguments are ignored, and the mote is not
            // attached to the thing, so it stays on that cell if the thing moves; RimWorld's
            // version attaches the mote and applies those values.
            var mote = (Mote)ThingMaker.MakeThing(moteDef);
            if (thing.Spawned) GenSpawn.Spawn(mote, thing.Position, thing.Map);
            return mote;
        }
    }
}
