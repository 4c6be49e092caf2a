// Stand-in for the host game (LudeonTK), not the real thing: the debug tool attributes.
using System;

namespace LudeonTK
{
    [AttributeUsage(AttributeTargets.Method)]
    public class DebugActionAttribute : Attribute
    {
        public string category, name;
        public DebugActionAttribute(string category = null, string name = null) { this.category = category; this.name = name; }
    }
}
