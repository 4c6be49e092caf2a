// Stand-in for the host game (Verse), not the real thing: targets, gizmos, float menu options and signals.
using System;
using System.Collections.Generic;
using RimWorld.Planet;
using UnityEngine;

namespace Verse
{
    public struct TargetInfo : IEquatable<TargetInfo>
    {
        private Thing thingInt;
        private IntVec3 cellInt;
        private Map mapInt;
        public TargetInfo(Thing thing) { thingInt = thing; cellInt = IntVec3.Invalid; mapInt = null; }
        public TargetInfo(IntVec3 cell, Map map, bool allowNullMap = false) { thingInt = null; cellInt = cell; mapInt = map; }
        public static TargetInfo Invalid => new TargetInfo(IntVec3.Invalid, null);
        public bool HasThing => thingInt != null;
        public Thing Thing => thingInt;
        public bool IsValid => thingInt != null || cellInt.IsValid;
        public IntVec3 Cell => thingInt?.PositionHeld ?? cellInt;
        public Map Map => thingInt?.MapHeld ?? mapInt;
        public Vector3 CenterVector3 => thingInt?.DrawPos ?? cellInt.ToVector3Shifted();
        public static implicit operator TargetInfo(Thing t) => new TargetInfo(t);
        public bool Equals(TargetInfo o) => thingInt == o.thingInt && cellInt == o.cellInt && mapInt == o.mapInt;
        public override bool Equals(object o) => o is TargetInfo t && Equals(t);
        public override int GetHashCode() => thingInt?.GetHashCode() ?? cellInt.GetHashCode();
    }

    public partial struct LocalTargetInfo : IEquatable<LocalTargetInfo>
    {
        private Thing thingInt;
        private IntVec3 cellInt;
        public LocalTargetInfo(Thing thing) { thingInt = thing; cellInt = IntVec3.Invalid; }
        public LocalTargetInfo(IntVec3 cell) { thingInt = null; cellInt = cell; }
        public static LocalTargetInfo Invalid => new LocalTargetInfo(IntVec3.Invalid);
        public bool IsValid => thingInt != null || cellInt.IsValid;
        public bool HasThing => thingInt != null;
        public Thing Thing => thingInt;
        public Pawn Pawn => thingInt as Pawn;
        public IntVec3 Cell => thingInt?.PositionHeld ?? cellInt;
        public Vector3 CenterVector3 => thingInt?.DrawPos ?? cellInt.ToVector3Shifted();
        public TargetInfo ToTargetInfo(Map map) => thingInt != null ? new TargetInfo(thingInt) : new TargetInfo(cellInt, map);
        public static implicit operator LocalTargetInfo(Thing t) => new LocalTargetInfo(t);
        public static implicit operator LocalTargetInfo(IntVec3 c) => new LocalTargetInfo(c);
        public static bool operator ==(LocalTargetInfo a, LocalTargetInfo b) => a.Equals(b);
        public static bool operator !=(LocalTargetInfo a, LocalTargetInfo b) => !a.Equals(b);
        public bool Equals(LocalTargetInfo o) => thingInt == o.thingInt && (thingInt != null || cellInt == o.cellInt);
        public override bool Equals(object o) => o is LocalTargetInfo t && Equals(t);
        public override int GetHashCode() => thingInt?.GetHashCode() ?? cellInt.GetHashCode();
        public override string ToString() => thingInt?.ToString() ?? cellInt.ToString();
    }

    public struct GlobalTargetInfo
    {
        private Thing thingInt;
        private IntVec3 cellInt;
        private Map mapInt;
        private WorldObject worldObjectInt;
        private int tileInt;
        public GlobalTargetInfo(Thing thing) : this() { thingInt = thing; cellInt = IntVec3.Invalid; tileInt = -1; }
        public GlobalTargetInfo(IntVec3 cell, Map map) : this() { cellInt = cell; mapInt = map; tileInt = -1; }
        public GlobalTargetInfo(WorldObject o) : this() { worldObjectInt = o; cellInt = IntVec3.Invalid; tileInt = o?.Tile ?? -1; }
        public GlobalTargetInfo(int tile) : this() { tileInt = tile; cellInt = IntVec3.Invalid; }
        public static GlobalTargetInfo Invalid => new GlobalTargetInfo(-1);
        public bool IsValid => thingInt != null || cellInt.IsValid || worldObjectInt != null || tileInt >= 0;
        public Thing Thing => thingInt;
        public IntVec3 Cell => thingInt?.PositionHeld ?? cellInt;
        public Map Map => thingInt?.MapHeld ?? mapInt;
        public WorldObject WorldObject => worldObjectInt;
        public int Tile => worldObjectInt?.Tile ?? (Map != null ? Map.Tile : tileInt);
        public bool HasWorldObject => worldObjectInt != null;
        public static implicit operator GlobalTargetInfo(Thing t) => new GlobalTargetInfo(t);
        public static implicit operator GlobalTargetInfo(WorldObject o) => new GlobalTargetInfo(o);
        public static implicit operator GlobalTargetInfo(TargetInfo t) => t.HasThing ? new GlobalTargetInfo(t.Thing) : new GlobalTargetInfo(t.Cell, t.Map);
    }

    public struct LookTargets
    {
        public List<GlobalTargetInfo> targets;
        public LookTargets(params GlobalTargetInfo[] t) { targets = new List<GlobalTargetInfo>(t); }
        public static implicit operator LookTargets(Thing t) => new LookTargets(t);
        public static implicit operator LookTargets(WorldObject o) => new LookTargets(o);
        public static implicit operator LookTargets(TargetInfo t) => new LookTargets(t);
        public static implicit operator LookTargets(GlobalTargetInfo t) => new LookTargets(t);
        public bool IsValid => targets != null && targets.Count > 0;
    }

    public enum GizmoState { Clear, Mouseover, Interacted, OpenedFloatMenu }

    public abstract partial class Gizmo
    {
        public bool disabled;
        public string disabledReason;
        public float order;
        public virtual bool Visible => true;
        public void Disable(string reason = null) { disabled = true; disabledReason = reason; }
    }

    public partial class Command : Gizmo
    {
        public string defaultLabel, defaultDesc;
        public Texture2D icon;
        public Color defaultIconColor = Color.white;
        public string LabelCap => defaultLabel.CapitalizeFirst();
        /// <summary>What the host does when the gizmo is clicked.</summary>
        public virtual void ProcessInput(Event ev) { }
    }

    /// <summary>The input event of a click; nothing more is read from it.</summary>
    public class Event
    {
        public static Event current = new Event();
    }

    public class Command_Action : Command
    {
        public Action action;
        public override void ProcessInput(Event ev) { base.ProcessInput(ev); action?.Invoke(); }
    }

    public class Command_Toggle : Command
    {
        public Func<bool> isActive;
        public Action toggleAction;
        public override void ProcessInput(Event ev) { base.ProcessInput(ev); toggleAction?.Invoke(); }
    }

    public enum MenuOptionPriority { DisabledOption, Low, Default, High, RescueOrCapture, InitiateSocial, AttackEnemy, GoHere }

    public class FloatMenuOption
    {
        public string Label;
        public Action action;
        public MenuOptionPriority Priority;
        public bool Disabled { get => action == null; set { if (value) action = null; } }
        /// <summary>
        /// This stub keeps only the label, action and priority. The game's option also keeps the
        /// mouseover action, the extra part and the click revalidation targets, but here those
        /// arguments are ignored.
        /// </summary>
        public FloatMenuOption(string label, Action action, MenuOptionPriority priority = MenuOptionPriority.Default, Action<Rect> mouseoverGuiAction = null, Thing revalidateClickTarget = null, float extraPartWidth = 0f, Func<Rect, bool> extraPartOnGUI = null, WorldObject revalidateWorldClickTarget = null, bool playSelectionSound = true, int orderInPriority = 0)
        {
            Label = label; this.action = action; Priority = priority;
        }
        public void Chosen(bool colonistOrdering = true, FloatMenu floatMenu = null) => action?.Invoke();
        public override string ToString() => Label;
    }

    public class FloatMenu : Window
    {
        public readonly List<FloatMenuOption> options;
        public FloatMenu(List<FloatMenuOption> options) { this.options = options; }
        /// <summary>
        /// The title and needSelection are ignored here, unlike the game's menu, which shows the
        /// title.
        /// </summary>
        public FloatMenu(List<FloatMenuOption> options, string title, bool needSelection = false) : this(options) { }
    }

    public struct Signal
    {
        public string tag;
        public SignalArgs args;
        public Signal(string tag, SignalArgs args) { this.tag = tag; this.args = args; }
        public Signal(string tag) { this.tag = tag; args = default; }
    }

    public struct SignalArgs
    {
        public readonly Dictionary<string, object> values;
        public SignalArgs(params NamedArgument[] args)
        {
            values = new Dictionary<string, object>();
            foreach (var a in args) values[a.label ?? ""] = a.arg;
        }
        public bool TryGetArg<T>(string name, out T arg)
        {
            if (values != null && values.TryGetValue(name, out var o) && o is T t) { arg = t; return true; }
            arg = default; return false;
        }
    }

    /// <summary>A window: drawing draws nothing; while it is on the window stack a test can read it.</summary>
    public abstract partial class Window
    {
        public bool forcePause, absorbInputAroundWindow, closeOnClickedOutside, doCloseButton, doCloseX;
        public virtual Vector2 InitialSize => new Vector2(500f, 500f);
        public virtual void DoWindowContents(Rect inRect) { }
        public virtual void PreOpen() { }
        public virtual void PostOpen() { }
        public virtual void PreClose() { }
        public virtual void PostClose() { }
        public bool IsOpen => Find.WindowStack.Windows.Contains(this);
        public virtual void Close(bool doCloseSound = true) => Find.WindowStack.TryRemove(this, doCloseSound);
    }

    public class WindowStack
    {
        private readonly List<Window> windows = new List<Window>();
        public IList<Window> Windows => windows;
        public int Count => windows.Count;
        public void Add(Window window) { window.PreOpen(); windows.Add(window); window.PostOpen(); }
        public bool TryRemove(Window window, bool doCloseSound = true)
        {
            if (!windows.Remove(window)) return false;
            window.PreClose(); window.PostClose();
            return true;
        }
        public bool IsOpen<T>() => windows.Exists(w => w is T);
        public T WindowOfType<T>() where T : class => windows.Find(w => w is T) as T;
    }

    public static partial class Find
    {
        private static readonly WindowStack windowStack = new WindowStack();
        public static WindowStack WindowStack => windowStack;
    }
}
