// Stand-in for the host game (Verse), not the real thing: thing holders and containers, thing requests, stats.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RimWorld;

namespace Verse
{
    public enum ThingCategory { None, Pawn, Item, Building, Plant, Projectile, Filth, Gas, Attachment, Mote, Ethereal, PsychicEmitter }
    public enum Traversability { Standable, PassThroughOnly, Impassable }

    public partial class ThingDef
    {
        public ThingCategory category;
        public Traversability passability;
        public IntVec3 interactionCellOffset = IntVec3.Zero;
        public bool hasInteractionCell;
        public List<StatModifier> statBases;
        public bool IsWeapon, IsMeat, IsCorpse;
        public bool IsApparel => apparel != null;
        /// <summary>
        /// The stuff argument is ignored, and only statBases is read, falling back to the stat's
        /// defaultBaseValue. In the game, the value for a def made from stuff depends on that
        /// stuff.
        /// </summary>
        public float GetStatValueAbstract(StatDef stat, ThingDef stuff = null) => statBases?.FirstOrDefault(s => s.stat == stat)?.value ?? stat.defaultBaseValue;
    }

    public interface ISelectable { }

    public interface IThingHolder
    {
        IThingHolder ParentHolder { get; }
        ThingOwner GetDirectlyHeldThings();
        void GetChildHolders(List<IThingHolder> outChildren);
    }

    public abstract partial class ThingOwner : IExposable, IEnumerable<Thing>
    {
        public IThingHolder owner;
        public IThingHolder Owner => owner;
        public abstract int Count { get; }
        public abstract Thing GetAt(int index);
        public Thing this[int index] => GetAt(index);
        public abstract bool TryAdd(Thing item, bool canMergeWithExistingStacks = true);
        public abstract bool Remove(Thing item);
        public abstract void ExposeData();
        public bool Any => Count > 0;
        public int TotalStackCount => this.Sum(t => t.stackCount);
        public int TotalStackCountOfDef(ThingDef def) => this.Where(t => t.def == def).Sum(t => t.stackCount);
        public bool Contains(Thing t) => this.Contains<Thing>(t);
        public bool Contains(ThingDef def) => this.Any(t => t.def == def);
        public void ClearAndDestroyContents(DestroyMode mode = DestroyMode.Vanish) { foreach (var t in this.ToList()) t.Destroy(mode); }
        public void Clear() { foreach (var t in this.ToList()) Remove(t); }

        public bool TryDrop(Thing thing, IntVec3 dropLoc, Map map, ThingPlaceMode mode, out Thing lastResultingThing, Action<Thing, int> placedAction = null)
        {
            Remove(thing);
            var ok = GenPlace.TryPlaceThing(thing, dropLoc, map, mode, out lastResultingThing, placedAction);
            return ok;
        }

        public bool TryDrop(Thing thing, IntVec3 dropLoc, Map map, ThingPlaceMode mode, int count, out Thing resultingThing, Action<Thing, int> placedAction = null)
        {
            var piece = count >= thing.stackCount ? thing : thing.SplitOff(count);
            return TryDrop(piece, dropLoc, map, mode, out resultingThing, placedAction);
        }

        public bool TryDropAll(IntVec3 dropLoc, Map map, ThingPlaceMode mode)
        {
            var ok = true;
            foreach (var t in this.ToList()) ok &= TryDrop(t, dropLoc, map, mode, out _);
            return ok;
        }

        public int TryTransferToContainer(Thing item, ThingOwner other, int count, bool canMergeWithExistingStacks = true)
        {
            var piece = count >= item.stackCount ? item : item.SplitOff(count);
            if (piece == item) Remove(item);
            return other.TryAdd(piece, canMergeWithExistingStacks) ? piece.stackCount : 0;
        }

        public bool TryAddOrTransfer(Thing item, bool canMergeWithStacks = true)
        {
            item.holdingOwner?.Remove(item);
            return TryAdd(item, canMergeWithStacks);
        }

        public abstract IEnumerator<Thing> GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public partial class ThingOwner<T> : ThingOwner where T : Thing
    {
        private List<T> innerList = new List<T>();
        public ThingOwner() { }
        public ThingOwner(IThingHolder owner) { this.owner = owner; }
        /// <summary>
        /// oneStackOnly and contentsLookMode are ignored, so this owner holds any number of stacks.
        /// In the game, oneStackOnly limits it to one.
        /// </summary>
        public ThingOwner(IThingHolder owner, bool oneStackOnly, LookMode contentsLookMode = LookMode.Deep) : this(owner) { }
        public List<T> InnerListForReading => innerList;
        public override int Count => innerList.Count;
        public override Thing GetAt(int index) => innerList[index];

        public override bool TryAdd(Thing item, bool canMergeWithExistingStacks = true)
        {
            if (!(item is T t)) return false;
            // Here a spawned item is despawned, and an item held by another container is taken out
            // of it, before it is added. The game refuses both with a warning and returns false.
            if (item.Spawned) item.DeSpawn();
            if (canMergeWithExistingStacks)
            {
                var same = innerList.FirstOrDefault(x => x.def == item.def && x.stackCount < x.def.stackLimit);
                if (same != null && same != item && same.def.stackLimit > 1)
                {
                    var moved = Math.Min(item.stackCount, same.def.stackLimit - same.stackCount);
                    same.stackCount += moved;
                    item.stackCount -= moved;
                    if (item.stackCount <= 0) { item.Destroy(); return true; }
                }
            }
            item.holdingOwner?.Remove(item);
            innerList.Add(t);
            item.holdingOwner = this;
            return true;
        }

        public override bool Remove(Thing item)
        {
            if (!(item is T t) || !innerList.Remove(t)) return false;
            item.holdingOwner = null;
            return true;
        }

        public override void ExposeData()
        {
            Scribe_Collections.Look(ref innerList, "innerList", LookMode.Deep);
            if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                innerList ??= new List<T>();
                foreach (var t in innerList) t.holdingOwner = this;
            }
        }

        /// <summary>
        /// Enumeration runs over a copy, so the owner may change inside a foreach here. The game's
        /// enumeration over its inner list throws on such a change.
        /// </summary>
        public override IEnumerator<Thing> GetEnumerator() => innerList.Cast<Thing>().ToList().GetEnumerator();
    }

    public static class ThingOwnerUtility
    {
        public static Thing SpawnedParentOrMe(Thing thing)
        {
            for (IThingHolder h = thing.ParentHolder; h != null; h = h.ParentHolder)
                if (h is Thing t && t.Spawned) return t;
            return thing.Spawned ? thing : null;
        }
    }

    public enum ThingRequestGroup { Undefined, Nothing, Everything, HaulableEver, HaulableAlways, FoodSource, Pawn, Corpse, Apparel, Weapon, BuildingArtificial, Plant, Filth, Refuelable, PowerTrader, Blueprint }

    public struct ThingRequest
    {
        public ThingDef singleDef;
        public ThingRequestGroup group;
        public static ThingRequest ForDef(ThingDef def) => new ThingRequest { singleDef = def, group = ThingRequestGroup.Undefined };
        public static ThingRequest ForGroup(ThingRequestGroup group) => new ThingRequest { group = group };
        public bool IsUndefined => singleDef == null && group == ThingRequestGroup.Undefined;
        /// <summary>
        /// Groups with no case below, such as Plant, Filth or Blueprint, accept nothing here. The
        /// game matches things for these groups.
        /// </summary>
        public bool Accepts(Thing t)
        {
            if (singleDef != null) return t.def == singleDef;
            switch (group)
            {
                case ThingRequestGroup.Everything: return true;
                case ThingRequestGroup.HaulableEver:
                case ThingRequestGroup.HaulableAlways: return t.def.category == ThingCategory.Item;
                case ThingRequestGroup.Pawn: return t is Pawn;
                case ThingRequestGroup.Corpse: return t.def.IsCorpse;
                case ThingRequestGroup.Apparel: return t.def.IsApparel;
                case ThingRequestGroup.Weapon: return t.def.IsWeapon;
                case ThingRequestGroup.BuildingArtificial: return t is Building;
                case ThingRequestGroup.FoodSource: return t.def.IsIngestible;
                default: return false;
            }
        }
    }

    public enum ThingPlaceMode { Direct, Near, Radius }

    public static class GenPlace
    {
        /// <summary>Places the thing at the cell or the nearest free standable cell around it.</summary>
        public static bool TryPlaceThing(Thing thing, IntVec3 center, Map map, ThingPlaceMode mode, out Thing lastResultingThing, Action<Thing, int> placedAction = null, Predicate<IntVec3> nearPlaceValidator = null, Rot4? rot = null)
        {
            lastResultingThing = null;
            // Near and Radius both search a fixed 12-cell radius. An item skips any cell that
            // already holds another item, where the game's placement can merge it into a matching
            // stack.
            foreach (var c in GenRadial.RadialCellsAround(center, mode == ThingPlaceMode.Direct ? 0f : 12f, true))
            {
                if (!c.InBounds(map) || !c.Standable(map) || (nearPlaceValidator != null && !nearPlaceValidator(c))) continue;
                if (thing.def.category == ThingCategory.Item && c.GetThingList(map).Any(t => t.def.category == ThingCategory.Item && t != thing)) continue;
                lastResultingThing = GenSpawn.Spawn(thing, c, map, rot ?? thing.Rotation);
                placedAction?.Invoke(thing, thing.stackCount);
                return true;
            }
            return false;
        }

        public static bool TryPlaceThing(Thing thing, IntVec3 center, Map map, ThingPlaceMode mode, Action<Thing, int> placedAction = null, Predicate<IntVec3> nearPlaceValidator = null, Rot4? rot = null) =>
            TryPlaceThing(thing, center, map, mode, out _, placedAction, nearPlaceValidator, rot);
    }

    public static class GenRadial
    {
        public static IEnumerable<IntVec3> RadialCellsAround(IntVec3 center, float radius, bool useCenter)
        {
            var r = (int)Math.Ceiling(radius);
            var cells = new List<IntVec3>();
            for (var x = -r; x <= r; x++)
                for (var z = -r; z <= r; z++)
                {
                    var d = new IntVec3(x, 0, z);
                    if (d.LengthHorizontalSquared > radius * radius) continue;
                    if (!useCenter && x == 0 && z == 0) continue;
                    cells.Add(center + d);
                }
            return cells.OrderBy(c => (c - center).LengthHorizontalSquared).ThenBy(c => c.x).ThenBy(c => c.z);
        }

        public static IEnumerable<Thing> RadialDistinctThingsAround(IntVec3 center, Map map, float radius, bool useCenter) =>
            RadialCellsAround(center, radius, useCenter).Where(c => c.InBounds(map)).SelectMany(c => c.GetThingList(map).ToList()).Distinct();

        public static int NumCellsInRadius(float radius) => RadialCellsAround(IntVec3.Zero, radius, true).Count();
    }
}

namespace RimWorld
{
    using Verse;

    public partial class StatDef
    {
        public float defaultBaseValue = 1f;
    }

    public class StatModifier
    {
        public StatDef stat;
        public float value;
        /// <summary>Loaded from &lt;StatDefName&gt;value&lt;/StatDefName&gt;.</summary>
        public void LoadDataFromXmlCustom(System.Xml.XmlNode node)
        {
            var name = node.Name; var v = (float)DirectXmlLoader.ParseValue(node.InnerText, typeof(float));
            value = v;
            DirectXmlLoader.RegisterCrossRef(() => stat = DefDatabase<StatDef>.GetNamed(name));
        }
    }

    public static class StatExtension
    {
        /// <summary>
        /// applyPostProcess and cacheStaleAfterTicks are ignored, and a null stat gives 0. The game
        /// applies the stat's post-processing when asked.
        /// </summary>
        public static float GetStatValue(this Thing thing, StatDef stat, bool applyPostProcess = true, int cacheStaleAfterTicks = -1) =>
            stat == null ? 0f : StatWorker.Compute(thing, stat);
    }

    /// <summary>The stat's value: the def's base value, plus what the parts of the stand-in add through StatWorker.offsets.</summary>
    public static class StatWorker
    {
        public static readonly List<Func<Thing, StatDef, float>> offsets = new List<Func<Thing, StatDef, float>>();
        public static float Compute(Thing thing, StatDef stat)
        {
            var v = thing.def.GetStatValueAbstract(stat);
            foreach (var o in offsets) v += o(thing, stat);
            return v;
        }
    }

    [DefOf]
    public static partial class StatDefOf
    {
        public static StatDef MaxHitPoints;
        public static StatDef MarketValue;
        public static StatDef Mass;
    }
}
