// Stand-in for the host game (RimWorld.QuestGen), not the real thing: slate references in quest nodes, a node picked at random, the player's home map as the slate's map, debug data of quest parts.
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using Verse;

namespace RimWorld.QuestGen
{
    /// <summary>A node's field as written in XML: "$name" reads the slate variable of that name, anything else is the value itself.</summary>
    public struct SlateRef<T>
    {
        private string slateRef;

        public T GetValue(Slate slate)
        {
            if (slateRef == null) return default;
            if (slateRef.StartsWith("$")) return slate.Get<T>(slateRef.Substring(1));
            return (T)DirectXmlLoader.ParseValue(slateRef, typeof(T));
        }

        public void LoadDataFromXmlCustom(XmlNode xmlRoot) => slateRef = xmlRoot.InnerText.Trim();
    }

    /// <summary>Runs one of its nodes, picked at random among those that would run.</summary>
    public class QuestNode_RandomNode : QuestNode
    {
        public List<QuestNode> nodes = new List<QuestNode>();
        protected override bool TestRunInt(Slate slate) => nodes.Any(n => n.TestRun(slate));
        protected override void RunInt()
        {
            if (nodes.Where(n => n.TestRun(QuestGen.slate)).TryRandomElement(out var node)) node.Run();
        }
    }

    /// <summary>Puts a player home map into the slate as "map"; runs only where there is one.</summary>
    public class QuestNode_GetMap : QuestNode
    {
        protected override bool TestRunInt(Slate slate)
        {
            var map = Find.AnyPlayerHomeMap;
            slate.Set("map", map);
            return map != null;
        }

        protected override void RunInt() => TestRunInt(QuestGen.slate);
    }
}

namespace RimWorld
{
    public abstract partial class QuestPart
    {
        /// <summary>Fills the part with made-up data for a debug quest.</summary>
        public virtual void AssignDebugData() { }
    }
}
