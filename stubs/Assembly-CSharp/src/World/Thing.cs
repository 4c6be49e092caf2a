// Stand-in for the host game (Verse), not the real thing: things, comps and their life cycle on a map.
using System;
using System.Collections.Generic;
using System.Linq;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public enum DestroyMode { Vanish, WillReplace, KillFinalize, KillFinalizeLeavingsOnly, Deconstruct, FailConstruction, Cancel, Refund, QuestLogic }
    public enum TickerType { Never, Normal, Rare, Long }
    public enum WipeMode { Vanish, FullRefund, VanishOrMoveAside }

    public partial class ThingDef
    {
        public TickerType tickerType = TickerType.Never;
        public List<CompProperties> comps = new List<CompProperties>();
        public int stackLimit = 1;
        public bool useHitPoints = true;
        public IntVec2 size = IntVec2.One;
        public string graphicPath;
        public CompProperties GetCompProperties<T>() where T : CompProperties => comps.OfType<T>().FirstOrDefault();
        public bool HasComp(Type compClass) => comps.Any(c => compClass.IsAssignableFrom(c.compClass));
        public bool HasComp<T>() where T : ThingComp => HasComp(typeof(T));
        public override void ResolveReferences()
        {
            foreach (var c in comps) c.ResolveReferences(this);
            if (ingestible != null) ingestible.parent = this;
        }
        public override IEnumerable<string> ConfigErrors()
        {
            foreach (var c in comps)
                foreach (var e in c.ConfigErrors(this)) yield return e;
        }
    }

    public partial class Thing : IExposable, ILoadReferenceable, ISelectable
    {
        private static int nextId = 1;
        public ThingDef def;
        public int thingIDNumber = -1;
        public int stackCount = 1;
        public ThingOwner holdingOwner;
        private IntVec3 positionInt = IntVec3.Invalid;
        private Rot4 rotationInt = Rot4.North;
        private Map mapInt;
        private Faction factionInt;
        private int hitPointsInt = -1;
        private bool destroyed;

        public virtual IntVec3 Position { get => positionInt; set => SetPositionDirect(value); }
        public Rot4 Rotation { get => rotationInt; set => rotationInt = value; }
        public Map Map => mapInt;
        public bool Spawned => mapInt != null;
        public bool Destroyed => destroyed;
        public Faction Faction => factionInt;
        public int HitPoints { get => hitPointsInt; set => hitPointsInt = value; }
        public int MaxHitPoints => Mathf.RoundToInt(this.GetStatValue(StatDefOf.MaxHitPoints));
        public virtual string LabelNoCount => def?.label ?? def?.defName;
        public virtual string Label => stackCount > 1 ? $"{LabelNoCount} x{stackCount}" : LabelNoCount;
        public virtual string LabelCap => Label.CapitalizeFirst();
        public virtual string LabelShort => LabelNoCount;
        public string ThingID => def.defName + thingIDNumber;
        public virtual Vector3 DrawPos => Position.ToVector3Shifted();
        public IThingHolder ParentHolder => holdingOwner?.Owner;
        public Map MapHeld => Spawned ? Map : ThingOwnerUtility.SpawnedParentOrMe(this)?.Map;
        public IntVec3 PositionHeld => Spawned ? Position : ThingOwnerUtility.SpawnedParentOrMe(this)?.Position ?? IntVec3.Invalid;
        public IntVec3 InteractionCell => Position + def.interactionCellOffset.RotatedBy(Rotation);
        public CellRect OccupiedRect() => GenAdj.OccupiedRect(Position, Rotation, def.size);
        public virtual float MarketValue => this.GetStatValue(StatDefOf.MarketValue);

        public void SetPositionDirect(IntVec3 c) => positionInt = c;

        public virtual void PostMake()
        {
            // Ids come from a static counter that lasts as long as the process and is neither
            // saved nor reset. In the game, ids are handed out by the game's unique-ID manager.
            if (thingIDNumber < 0) thingIDNumber = nextId++;
            if (def.useHitPoints) hitPointsInt = MaxHitPoints;
        }

        public virtual void SetFaction(Faction newFaction, Pawn recruiter = null) => factionInt = newFaction;
        public void SetFactionDirect(Faction newFaction) => factionInt = newFaction;

        public virtual void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            mapInt = map;
            map.thingGrid.Register(this);
            map.listerThings.Add(this);
        }

        public virtual void DeSpawn(DestroyMode mode = DestroyMode.Vanish)
        {
            if (!Spawned) return;
            Map.thingGrid.Deregister(this);
            Map.listerThings.Remove(this);
            mapInt = null;
        }

        public virtual void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            // The mode is only passed on and no leavings are made, unlike the game, which drops
            // leavings for modes such as KillFinalize or Deconstruct.
            if (destroyed) return;
            if (Spawned) DeSpawn(mode);
            holdingOwner?.Remove(this);
            destroyed = true;
            PostDestroy(mode);
        }

        protected virtual void PostDestroy(DestroyMode mode) { }

        public virtual void Tick() { }
        public virtual void TickRare() { }
        public virtual void TickLong() { }

        /// <summary>
        /// The tick offset here is the id times 7, while the game uses a hash of the id, so a thing
        /// fires on different ticks than it would in the game.
        /// </summary>
        public bool IsHashIntervalTick(int interval) => (Find.TickManager.TicksGame + thingIDNumber * 7) % interval == 0;

        public virtual void ExposeData()
        {
            // Rotation, faction and stuff are not saved here, unlike the game, so after a load
            // they come back as North, null and null.
            Scribe_Defs.Look(ref def, "def");
            Scribe_Values.Look(ref thingIDNumber, "id");
            Scribe_Values.Look(ref stackCount, "stackCount", 1);
            Scribe_Values.Look(ref positionInt, "pos", IntVec3.Invalid);
            Scribe_Values.Look(ref hitPointsInt, "health", -1);
        }

        public virtual string GetUniqueLoadID() => "Thing_" + ThingID;
        public virtual string GetInspectString() => "";
        public virtual IEnumerable<Gizmo> GetGizmos() { yield break; }
        public virtual IEnumerable<FloatMenuOption> GetFloatMenuOptions(Pawn selPawn) { yield break; }

        public virtual Thing SplitOff(int count)
        {
            if (count >= stackCount)
            {
                if (Spawned) DeSpawn();
                holdingOwner?.Remove(this);
                return this;
            }
            var piece = ThingMaker.MakeThing(def, Stuff);
            piece.stackCount = count;
            stackCount -= count;
            return piece;
        }

        public ThingDef Stuff { get; set; }
        public virtual void Draw() => DrawAt(DrawPos);
        protected virtual void DrawAt(Vector3 drawLoc, bool flip = false) { }
        public override string ToString() => ThingID;
    }

    public class ThingWithComps : Thing
    {
        private List<ThingComp> comps = new List<ThingComp>();
        public List<ThingComp> AllComps => comps;

        public void InitializeComps()
        {
            comps = new List<ThingComp>();
            foreach (var props in def.comps)
            {
                var comp = (ThingComp)Activator.CreateInstance(props.compClass);
                comp.parent = this;
                comps.Add(comp);
                comp.Initialize(props);
            }
        }

        public T GetComp<T>() where T : ThingComp
        {
            foreach (var c in comps) if (c is T t) return t;
            return null;
        }

        public IEnumerable<T> GetComps<T>() where T : ThingComp => comps.OfType<T>();

        public override void PostMake()
        {
            base.PostMake();
            foreach (var c in comps) c.PostPostMake();
        }

        public override void SpawnSetup(Map map, bool respawningAfterLoad)
        {
            base.SpawnSetup(map, respawningAfterLoad);
            foreach (var c in comps.ToList()) c.PostSpawnSetup(respawningAfterLoad);
        }

        public override void DeSpawn(DestroyMode mode = DestroyMode.Vanish)
        {
            var map = Map;
            base.DeSpawn(mode);
            foreach (var c in comps) c.PostDeSpawn(map);
        }

        public override void Destroy(DestroyMode mode = DestroyMode.Vanish)
        {
            var map = Map;
            base.Destroy(mode);
            foreach (var c in comps) c.PostDestroy(mode, map);
        }

        public override void Tick() { foreach (var c in comps.ToList()) c.CompTick(); }
        public override void TickRare() { foreach (var c in comps.ToList()) c.CompTickRare(); }
        public override void TickLong() { foreach (var c in comps.ToList()) c.CompTickLong(); }

        public override void ExposeData()
        {
            base.ExposeData();
            if (Scribe.mode == LoadSaveMode.LoadingVars && comps.Count == 0) InitializeComps();
            foreach (var c in comps) c.PostExposeData();
        }

        public override string GetInspectString() =>
            string.Join("\n", comps.Select(c => c.CompInspectStringExtra()).Where(s => !string.IsNullOrEmpty(s)));

        public override IEnumerable<Gizmo> GetGizmos()
        {
            foreach (var g in base.GetGizmos()) yield return g;
            foreach (var c in comps)
                foreach (var g in c.CompGetGizmosExtra()) yield return g;
        }

        public override IEnumerable<FloatMenuOption> GetFloatMenuOptions(Pawn selPawn)
        {
            foreach (var c in comps)
                foreach (var o in c.CompFloatMenuOptions(selPawn)) yield return o;
        }
    }

    public class CompProperties
    {
        public Type compClass = typeof(ThingComp);
        public CompProperties() { }
        public CompProperties(Type compClass) { this.compClass = compClass; }
        public virtual void ResolveReferences(ThingDef parentDef) { }
        public virtual IEnumerable<string> ConfigErrors(ThingDef parentDef) { yield break; }
    }

    public abstract class ThingComp
    {
        public ThingWithComps parent;
        public CompProperties props;
        public virtual void Initialize(CompProperties props) { this.props = props; }
        public virtual void PostPostMake() { }
        public virtual void PostSpawnSetup(bool respawningAfterLoad) { }
        public virtual void PostDeSpawn(Map map) { }
        public virtual void PostDestroy(DestroyMode mode, Map previousMap) { }
        public virtual void CompTick() { }
        public virtual void CompTickRare() { }
        public virtual void CompTickLong() { }
        public virtual void PostExposeData() { }
        public virtual string CompInspectStringExtra() => null;
        public virtual IEnumerable<Gizmo> CompGetGizmosExtra() { yield break; }
        public virtual IEnumerable<FloatMenuOption> CompFloatMenuOptions(Pawn selPawn) { yield break; }
        public virtual void Notify_SignalReceived(Signal signal) { }
    }

    public static partial class ThingCompUtility
    {
        public static T TryGetComp<T>(this Thing thing) where T : ThingComp => (thing as ThingWithComps)?.GetComp<T>();
    }

    public static class ThingMaker
    {
        /// <summary>Creates the def's thingClass with its comps from def.comps.</summary>
        public static Thing MakeThing(ThingDef def, ThingDef stuff = null)
        {
            var thing = (Thing)Activator.CreateInstance(def.thingClass ?? typeof(ThingWithComps));
            thing.def = def;
            thing.Stuff = stuff;
            (thing as ThingWithComps)?.InitializeComps();
            thing.PostMake();
            return thing;
        }
    }

    public static partial class GenSpawn
    {
        /// <summary>Puts the thing on the map's thing grid and calls SpawnSetup.</summary>
        public static Thing Spawn(Thing newThing, IntVec3 loc, Map map, Rot4 rot, WipeMode wipeMode = WipeMode.Vanish, bool respawningAfterLoad = false, bool forbidLeavings = false)
        {
            if (newThing.Spawned) newThing.DeSpawn();
            newThing.holdingOwner?.Remove(newThing);
            newThing.Rotation = rot;
            newThing.Position = loc;
            if (wipeMode == WipeMode.Vanish) WipeExistingThings(newThing, map);
            newThing.SpawnSetup(map, respawningAfterLoad);
            return newThing;
        }

        public static Thing Spawn(Thing newThing, IntVec3 loc, Map map, WipeMode wipeMode = WipeMode.Vanish) => Spawn(newThing, loc, map, newThing.Rotation, wipeMode);
        public static Thing Spawn(ThingDef def, IntVec3 loc, Map map, WipeMode wipeMode = WipeMode.Vanish) => Spawn(ThingMaker.MakeThing(def), loc, map, wipeMode);
    }
}
