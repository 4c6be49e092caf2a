// Stand-in for the host game (Verse), not the real thing: Scribe really saves to and loads from XML.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using UnityEngine;

namespace Verse
{
    public enum LoadSaveMode { Inactive, Saving, LoadingVars, ResolvingCrossRefs, PostLoadInit }
    public enum LookMode { Undefined, Value, Deep, Reference, Def, LocalTargetInfo, TargetInfo, GlobalTargetInfo, BodyPart }

    public interface IExposable { void ExposeData(); }
    public interface ILoadReferenceable { string GetUniqueLoadID(); }

    public static class Scribe
    {
        public static LoadSaveMode mode = LoadSaveMode.Inactive;
        public static readonly ScribeSaver saver = new ScribeSaver();
        public static readonly ScribeLoader loader = new ScribeLoader();

        public static bool EnterNode(string nodeName)
        {
            if (mode == LoadSaveMode.Saving) { saver.EnterNode(nodeName); return true; }
            if (mode == LoadSaveMode.Inactive) return false;
            var child = loader.curXmlParent?[nodeName];
            if (child == null) return false;
            loader.curXmlParent = child;
            return true;
        }

        public static void ExitNode()
        {
            if (mode == LoadSaveMode.Saving) saver.ExitNode();
            else if (mode != LoadSaveMode.Inactive) loader.curXmlParent = loader.curXmlParent.ParentNode;
        }

        internal static string ToSaveString(object value)
        {
            switch (value)
            {
                case null: return "null";
                case float f: return f.ToString("R", CultureInfo.InvariantCulture);
                case double d: return d.ToString("R", CultureInfo.InvariantCulture);
                case Vector3 v: return $"({ToSaveString(v.x)}, {ToSaveString(v.y)}, {ToSaveString(v.z)})";
                case Vector2 v: return $"({ToSaveString(v.x)}, {ToSaveString(v.y)})";
                case Color c: return $"({ToSaveString(c.r)}, {ToSaveString(c.g)}, {ToSaveString(c.b)}, {ToSaveString(c.a)})";
                case IntVec3 c: return $"({c.x}, {c.y}, {c.z})";
                case Def def: return def.defName;
                case Type t: return t.FullName;
                case IFormattable fm: return fm.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }
    }

    public partial class ScribeSaver
    {
        private XmlDocument doc;
        private XmlElement cur;
        private string path;

        public void InitSaving(string filePath, string documentElementName)
        {
            path = filePath;
            doc = new XmlDocument();
            cur = doc.CreateElement(documentElementName);
            doc.AppendChild(cur);
            Scribe.mode = LoadSaveMode.Saving;
        }

        public void EnterNode(string name) { var e = doc.CreateElement(name); cur.AppendChild(e); cur = e; }
        public void ExitNode() { cur = (XmlElement)cur.ParentNode; }
        public void WriteElement(string name, string value) { var e = doc.CreateElement(name); e.InnerText = value; cur.AppendChild(e); }
        public void WriteAttribute(string name, string value) => cur.SetAttribute(name, value);

        public void FinalizeSaving()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            doc.Save(path);
            doc = null; cur = null;
            Scribe.mode = LoadSaveMode.Inactive;
        }
    }

    public class ScribeLoader
    {
        public XmlNode curXmlParent;
        /// <summary>Every object loaded by Scribe_Deep, with its node: cross-references and post-load run over them.</summary>
        internal readonly List<KeyValuePair<IExposable, XmlNode>> exposables = new List<KeyValuePair<IExposable, XmlNode>>();
        internal readonly Dictionary<string, ILoadReferenceable> loadedObjects = new Dictionary<string, ILoadReferenceable>();

        public void InitLoading(string filePath)
        {
            var doc = new XmlDocument();
            doc.Load(filePath);
            curXmlParent = doc.DocumentElement;
            exposables.Clear();
            loadedObjects.Clear();
            Scribe.mode = LoadSaveMode.LoadingVars;
        }

        public void RegisterReferenceable(ILoadReferenceable obj)
        {
            if (obj != null) loadedObjects[obj.GetUniqueLoadID()] = obj;
        }

        /// <summary>Runs the cross-reference and post-load passes over every object loaded, then ends loading.</summary>
        public void FinalizeLoading()
        {
            foreach (var pass in new[] { LoadSaveMode.ResolvingCrossRefs, LoadSaveMode.PostLoadInit })
            {
                Scribe.mode = pass;
                foreach (var kv in exposables.ToList())
                {
                    curXmlParent = kv.Value;
                    kv.Key.ExposeData();
                }
            }
            exposables.Clear();
            curXmlParent = null;
            Scribe.mode = LoadSaveMode.Inactive;
        }
    }

    public static class Scribe_Values
    {
        public static void Look<T>(ref T value, string label, T defaultValue = default, bool forceSave = false)
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                if (forceSave || !EqualityComparer<T>.Default.Equals(value, defaultValue))
                    Scribe.saver.WriteElement(label, Scribe.ToSaveString(value));
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                var node = Scribe.loader.curXmlParent?[label];
                value = node == null ? defaultValue : (T)DirectXmlLoader.ParseValue(node.InnerText, typeof(T));
            }
        }
    }

    public static class Scribe_Defs
    {
        public static void Look<T>(ref T value, string label) where T : Def
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                if (value != null) Scribe.saver.WriteElement(label, value.defName);
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                var node = Scribe.loader.curXmlParent?[label];
                value = node == null ? null : DefDatabase<T>.GetNamedSilentFail(node.InnerText);
            }
        }
    }

    public static class Scribe_Deep
    {
        public static void Look<T>(ref T target, string label, params object[] ctorArgs)
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                if (target == null) return;
                Scribe.saver.EnterNode(label);
                SaveInto(target);
                Scribe.saver.ExitNode();
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars)
            {
                var node = Scribe.loader.curXmlParent?[label];
                target = node == null ? default : (T)LoadFrom(node, typeof(T), ctorArgs);
            }
        }

        /// <summary>
        /// This stub writes the Class attribute on every node, with the type's full name; the game
        /// writes it only when the object's type differs from the declared one, and drops its own
        /// namespaces from the name.
        /// </summary>
        internal static void SaveInto(object target)
        {
            Scribe.saver.WriteAttribute("Class", target.GetType().FullName);
            if (target is IExposable ex) ex.ExposeData();
        }

        internal static object LoadFrom(XmlNode node, Type type, object[] ctorArgs)
        {
            var cls = node.Attributes?["Class"]?.Value;
            if (cls != null) type = GenTypes.GetTypeInAnyAssembly(cls) ?? type;
            var obj = ctorArgs != null && ctorArgs.Length > 0 ? Activator.CreateInstance(type, ctorArgs) : Activator.CreateInstance(type, true);
            if (obj is IExposable ex)
            {
                var parent = Scribe.loader.curXmlParent;
                Scribe.loader.curXmlParent = node;
                ex.ExposeData();
                Scribe.loader.curXmlParent = parent;
                Scribe.loader.exposables.Add(new KeyValuePair<IExposable, XmlNode>(ex, node));
            }
            if (obj is ILoadReferenceable r) Scribe.loader.RegisterReferenceable(r);
            return obj;
        }
    }

    public static class Scribe_References
    {
        public static void Look<T>(ref T refee, string label, bool saveDestroyedThings = false) where T : ILoadReferenceable
        {
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                if (refee != null) Scribe.saver.WriteElement(label, refee.GetUniqueLoadID());
            }
            else if (Scribe.mode == LoadSaveMode.ResolvingCrossRefs)
            {
                var node = Scribe.loader.curXmlParent?[label];
                refee = node != null && Scribe.loader.loadedObjects.TryGetValue(node.InnerText, out var o) ? (T)o : default;
            }
        }
    }

    public static class Scribe_Collections
    {
        public static void Look<T>(ref List<T> list, string label, LookMode lookMode = LookMode.Undefined, params object[] ctorArgs)
        {
            if (lookMode == LookMode.Undefined)
                lookMode = typeof(Def).IsAssignableFrom(typeof(T)) ? LookMode.Def
                    : typeof(IExposable).IsAssignableFrom(typeof(T)) ? LookMode.Deep : LookMode.Value;
            if (Scribe.mode == LoadSaveMode.Saving)
            {
                if (list == null) return;
                Scribe.saver.EnterNode(label);
                foreach (var item in list)
                {
                    if (lookMode == LookMode.Deep) { Scribe.saver.EnterNode("li"); Scribe_Deep.SaveInto(item); Scribe.saver.ExitNode(); }
                    else if (lookMode == LookMode.Reference) Scribe.saver.WriteElement("li", ((ILoadReferenceable)item).GetUniqueLoadID());
                    else Scribe.saver.WriteElement("li", Scribe.ToSaveString(item));
                }
                Scribe.saver.ExitNode();
            }
            else if (Scribe.mode == LoadSaveMode.LoadingVars || (Scribe.mode == LoadSaveMode.ResolvingCrossRefs && lookMode == LookMode.Reference))
            {
                var node = Scribe.loader.curXmlParent?[label];
                if (node == null) { if (Scribe.mode == LoadSaveMode.LoadingVars) list = null; return; }
                list = new List<T>();
                foreach (XmlNode li in node.ChildNodes)
                {
                    if (li.NodeType != XmlNodeType.Element) continue;
                    switch (lookMode)
                    {
                        case LookMode.Deep: list.Add((T)Scribe_Deep.LoadFrom(li, typeof(T), ctorArgs)); break;
                        case LookMode.Def: list.Add((T)(object)GenDefDatabase.GetDef(typeof(T), li.InnerText)); break;
                        case LookMode.Reference:
                            if (Scribe.loader.loadedObjects.TryGetValue(li.InnerText, out var o)) list.Add((T)o);
                            break;
                        default: list.Add((T)DirectXmlLoader.ParseValue(li.InnerText, typeof(T))); break;
                    }
                }
            }
        }
    }
}
