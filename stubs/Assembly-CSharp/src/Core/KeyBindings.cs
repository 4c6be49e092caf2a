// Stand-in for the host game (Verse/RimWorld), not the real thing: key bindings of gizmos, and the size of a window's close button.
using UnityEngine;
using Verse;

namespace Verse
{
    public partial class KeyBindingDef : Def { }

    public partial class Command
    {
        public KeyBindingDef hotKey;
    }

    public abstract partial class Window
    {
        protected static readonly Vector2 CloseButSize = new Vector2(120f, 40f);
    }
}

namespace RimWorld
{
    [DefOf]
    public static partial class KeyBindingDefOf
    {
        public static KeyBindingDef Misc4;
    }
}
