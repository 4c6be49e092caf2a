// Stand-in for the host game (Verse/RimWorld), not the real thing: death actions, pawn thing set makers, posture and the mech energy need.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using Verse.AI.Group;

namespace Verse
{
    /// <summary>Run by the pawn's race when the pawn dies, once its corpse lies on the map.</summary>
    public abstract class DeathActionWorker
    {
        public virtual RulePackDef DeathRules => null;
        public virtual bool DangerousInMelee => false;
        public abstract void PawnDied(Corpse corpse, Lord prevLord);
    }

    public partial class RaceProperties
    {
        public Type deathActionWorkerClass;
        private DeathActionWorker deathActionWorkerInt;
        public DeathActionWorker DeathActionWorker => deathActionWorkerClass == null ? null : deathActionWorkerInt ??= (DeathActionWorker)Activator.CreateInstance(deathActionWorkerClass);
    }

    public partial class RulePackDef : Def { }

    public static class ThingUtility
    {
        public static Pawn FindPawn(this List<Thing> things) => things.OfType<Pawn>().FirstOrDefault();
    }

}

namespace Verse.AI
{
    public partial class Pawn_MindState
    {
        public Thing knownExploder;
    }
}

namespace RimWorld
{
    using Verse;


    /// <summary>Makes one pawn of the kind, of the faction of the given def (of none without one).</summary>
    public class ThingSetMaker_Pawn : ThingSetMaker
    {
        public PawnKindDef pawnKind;
        public FactionDef faction;
        protected override void Generate(ThingSetMakerParams parms, List<Thing> outThings) =>
            outThings.Add(PawnGenerator.GeneratePawn(pawnKind, faction == null ? null : Find.FactionManager.FirstFactionOfDef(faction)));
    }

    public partial class Need_MechEnergy : Need { public Need_MechEnergy(Pawn pawn) : base(pawn) { } }

    [DefOf]
    public static class RulePackDefOf
    {
        public static RulePackDef Transition_DiedExplosive;
        public static RulePackDef DamageEvent_Fire;
    }
}
