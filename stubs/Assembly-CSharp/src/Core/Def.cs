// Stand-in for the host game (Verse), not the real thing: defs, their databases and the attributes the parts use.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Verse
{
    public partial class Def
    {
        public string defName = "UnnamedDef";
        public string label;
        public string description;
        public List<DefModExtension> modExtensions;
        public ModContentPack modContentPack;
        public ushort shortHash;
        public ushort index;

        public TaggedString LabelCap => (label ?? defName).CapitalizeFirst();

        public T GetModExtension<T>() where T : DefModExtension
        {
            if (modExtensions == null) return null;
            foreach (var e in modExtensions)
                if (e is T t) return t;
            return null;
        }

        public bool HasModExtension<T>() where T : DefModExtension => GetModExtension<T>() != null;

        public virtual void ResolveReferences() { }
        public virtual void PostLoad() { }
        public virtual IEnumerable<string> ConfigErrors() { yield break; }
        public override string ToString() => defName;
        public override int GetHashCode() => defName.GetHashCode();
    }

    public class DefModExtension
    {
        public virtual IEnumerable<string> ConfigErrors() { yield break; }
    }

    public static class DefDatabase<T> where T : Def
    {
        private static readonly List<T> defsList = new List<T>();
        private static readonly Dictionary<string, T> defsByName = new Dictionary<string, T>();

        public static IEnumerable<T> AllDefs => defsList;
        public static List<T> AllDefsListForReading => defsList;
        public static int DefCount => defsList.Count;

        public static void Add(T def)
        {
            if (defsByName.TryGetValue(def.defName, out var old)) defsList.Remove(old);
            defsList.Add(def);
            defsByName[def.defName] = def;
        }

        public static void Clear() { defsList.Clear(); defsByName.Clear(); }

        public static T GetNamed(string defName, bool errorOnFail = true)
        {
            if (defName != null && defsByName.TryGetValue(defName, out var def)) return def;
            if (errorOnFail) Log.Error($"Failed to find {typeof(T)} named {defName}. There are {defsList.Count} defs of this type loaded.");
            return null;
        }

        public static T GetNamedSilentFail(string defName) => GetNamed(defName, false);
        public static T GetRandom() => defsList.RandomElement();
    }

    /// <summary>Untyped access to the databases, used by the loader.</summary>
    public static class GenDefDatabase
    {
        public static void AddDef(Def def)
        {
            for (var t = def.GetType(); t != null && t != typeof(Def); t = t.BaseType)
                typeof(DefDatabase<>).MakeGenericType(t).GetMethod("Add").Invoke(null, new object[] { def });
        }

        public static Def GetDef(Type defType, string defName) =>
            (Def)typeof(DefDatabase<>).MakeGenericType(defType).GetMethod("GetNamed").Invoke(null, new object[] { defName, false });

        public static IEnumerable<Def> AllDefs(Type defType) =>
            ((System.Collections.IEnumerable)typeof(DefDatabase<>).MakeGenericType(defType).GetProperty("AllDefs").GetValue(null)).Cast<Def>();
    }

    /// <summary>Marks a class whose static def fields are bound by name at start-up; each part of a partial class may carry it.</summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class DefOf : Attribute { }

    public static class DefOfHelper
    {
        public static bool bound;
        public static void EnsureInitializedInCtor(Type defOf)
        {
            if (!bound) Log.Warning($"Tried to use an uninitialized DefOf of type {defOf.Name}. DefOfs are initialized right after all defs all loaded.");
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Class)]
    public class MayRequireAttribute : Attribute
    {
        public string modId;
        public MayRequireAttribute(string modId) { this.modId = modId; }
    }

    public class MayRequireRoyaltyAttribute : MayRequireAttribute { public MayRequireRoyaltyAttribute() : base(ModContentPack.RoyaltyModPackageId) { } }
    public class MayRequireIdeologyAttribute : MayRequireAttribute { public MayRequireIdeologyAttribute() : base(ModContentPack.IdeologyModPackageId) { } }
    public class MayRequireBiotechAttribute : MayRequireAttribute { public MayRequireBiotechAttribute() : base(ModContentPack.BiotechModPackageId) { } }
    public class MayRequireAnomalyAttribute : MayRequireAttribute { public MayRequireAnomalyAttribute() : base(ModContentPack.AnomalyModPackageId) { } }

    [AttributeUsage(AttributeTargets.Field)] public class MustTranslateAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class TranslationCanChangeCountAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class NoTranslateAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class UnsavedAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public class StaticConstructorOnStartup : Attribute { }

    public static class Log
    {
        public static readonly List<string> messages = new List<string>();
        public static readonly List<string> warnings = new List<string>();
        public static readonly List<string> errors = new List<string>();
        public static void Message(string text) => messages.Add(text);
        public static void Warning(string text) => warnings.Add(text);
        public static void Error(string text) => errors.Add(text);
        public static void ErrorOnce(string text, int key) { if (!errors.Contains(text)) errors.Add(text); }
        public static void WarningOnce(string text, int key) { if (!warnings.Contains(text)) warnings.Add(text); }
    }
}
