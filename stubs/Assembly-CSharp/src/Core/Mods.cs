// Stand-in for the host game (Verse), not the real thing: mods, their settings, and the start-up loading the game does.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Verse
{
    public class ModContentPack
    {
        public const string CoreModPackageId = "ludeon.rimworld";
        public const string RoyaltyModPackageId = "ludeon.rimworld.royalty";
        public const string IdeologyModPackageId = "ludeon.rimworld.ideology";
        public const string BiotechModPackageId = "ludeon.rimworld.biotech";
        public const string AnomalyModPackageId = "ludeon.rimworld.anomaly";

        public readonly string RootDir;
        public readonly string PackageId;
        public readonly string Name;
        public readonly List<Assembly> assemblies = new List<Assembly>();
        public readonly List<Def> defs = new List<Def>();

        public ModContentPack(string rootDir, string packageId, string name)
        {
            RootDir = rootDir; PackageId = packageId; Name = name;
        }

        public string FolderName => Path.GetFileName(RootDir.TrimEnd('/', '\\'));
        public string PackageIdPlayerFacing => PackageId;
        public override string ToString() => Name;
    }

    public abstract class Mod
    {
        private ModSettings modSettings;
        private readonly ModContentPack intContent;

        public Mod(ModContentPack content) { intContent = content; }

        public ModContentPack Content => intContent;

        public T GetSettings<T>() where T : ModSettings, new()
        {
            if (modSettings != null && !(modSettings is T))
            {
                Log.Error($"Mod {Content.Name} attempted to read two different settings classes");
                return null;
            }
            if (modSettings == null)
            {
                modSettings = LoadedModManager.ReadModSettings<T>(intContent.FolderName, GetType().Name);
                modSettings.Mod = this;
            }
            return (T)modSettings;
        }

        public virtual void WriteSettings()
        {
            if (modSettings == null) return;
            LoadedModManager.WriteModSettings(intContent.FolderName, GetType().Name, modSettings);
        }

        public virtual string SettingsCategory() => "";
        public virtual void DoSettingsWindowContents(Rect inRect) { }
    }

    public abstract class ModSettings : IExposable
    {
        public Mod Mod;
        public virtual void ExposeData() { }
        public void Write() => Mod?.WriteSettings();
    }

    /// <summary>Which packages are active: the host's expansions and the frameworks of the loaded parts. A test may switch one off.</summary>
    public static class ModsConfig
    {
        /// <summary>
        /// All five host packages count as active from the start, and SetActive adds or removes
        /// one; in the game the active set is read from the player's mod list instead.
        /// </summary>
        private static readonly Dictionary<string, string> active = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ModContentPack.CoreModPackageId, "Core" },
            { ModContentPack.RoyaltyModPackageId, "Royalty" },
            { ModContentPack.IdeologyModPackageId, "Ideology" },
            { ModContentPack.BiotechModPackageId, "Biotech" },
            { ModContentPack.AnomalyModPackageId, "Anomaly" },
        };

        public static bool IsActive(string packageId) => active.ContainsKey(packageId);
        public static void SetActive(string packageId, string name, bool on)
        {
            if (on) active[packageId] = name; else active.Remove(packageId);
        }
        public static IEnumerable<string> ActiveNames => active.Values;
        public static bool RoyaltyActive => IsActive(ModContentPack.RoyaltyModPackageId);
        public static bool IdeologyActive => IsActive(ModContentPack.IdeologyModPackageId);
        public static bool BiotechActive => IsActive(ModContentPack.BiotechModPackageId);
        public static bool AnomalyActive => IsActive(ModContentPack.AnomalyModPackageId);
    }

    public static class ModLister
    {
        public static bool HasActiveModWithName(string name) => ModsConfig.ActiveNames.Contains(name);
    }

    /// <summary>
    /// What the game does at start-up: its own defs, then each mod's assembly and Defs, cross-references,
    /// [DefOf] binding, the Mod subclasses, then the [StaticConstructorOnStartup] classes.
    /// </summary>
    public static class LoadedModManager
    {
        /// <summary>The frameworks the parts build on, by assembly name: package id and name.</summary>
        private static readonly Dictionary<string, string[]> Frameworks = new Dictionary<string, string[]>
        {
            { "AlienRace", new[] { "erdelf.HumanoidAlienRaces", "Humanoid Alien Races" } },
            { "Vehicles", new[] { "SmashPhil.VehicleFramework", "Vehicle Framework" } },
            { "CombatExtended", new[] { "CETeam.CombatExtended", "Combat Extended" } },
            { "DubsBadHygiene", new[] { "Dubwise.DubsBadHygiene", "Dubs Bad Hygiene" } },
        };

        /// <summary>
        /// Settings files go to a folder under the system temp path unless LoadAll sets another;
        /// the game keeps them in the config folder of its user data.
        /// </summary>
        public static string ConfigFolder = Path.Combine(Path.GetTempPath(), "host-config");
        public static readonly List<ModContentPack> RunningMods = new List<ModContentPack>();
        public static readonly List<Mod> runningModClasses = new List<Mod>();
        private static readonly List<Assembly> assemblies = new List<Assembly> { typeof(Def).Assembly, typeof(Vector3).Assembly };

        public static IEnumerable<Assembly> AllAssemblies => assemblies;
        public static IEnumerable<ModContentPack> RunningModsListForReading => RunningMods;

        public static T GetMod<T>() where T : Mod => runningModClasses.OfType<T>().FirstOrDefault();

        /// <summary>Loads the host's defs from stubsDir, then each part folder in order.</summary>
        public static void LoadAll(string stubsDir, IEnumerable<string> partFolders, string configFolder)
        {
            ConfigFolder = configFolder;
            var core = new ModContentPack(Path.Combine(stubsDir, "Assembly-CSharp"), ModContentPack.CoreModPackageId, "Core");
            RunningMods.Add(core);
            LoadDefs(core);
            foreach (var folder in partFolders)
            {
                // Unlike the game, which loads the mods the player has enabled in list order, each
                // part folder here is loaded in the order given, and a framework pack is added
                // just before the first part whose assembly references it.
                var asmName = Path.GetFileNameWithoutExtension(Directory.GetFiles(folder, "*.csproj").First());
                var asm = Assembly.Load(new AssemblyName(asmName));
                foreach (var reference in asm.GetReferencedAssemblies())
                    if (Frameworks.TryGetValue(reference.Name, out var fw) && !RunningMods.Any(m => m.PackageId == fw[0]))
                    {
                        var fwPack = new ModContentPack(Path.Combine(stubsDir, reference.Name), fw[0], fw[1]);
                        AddAssembly(fwPack, Assembly.Load(reference));
                        ModsConfig.SetActive(fw[0], fw[1], true);
                        RunningMods.Add(fwPack);
                        LoadDefs(fwPack);
                    }
                var pack = new ModContentPack(folder, "kurin." + asmName.ToLowerInvariant(), asmName);
                AddAssembly(pack, asm);
                RunningMods.Add(pack);
                LoadDefs(pack);
            }
            DirectXmlLoader.ResolveAllCrossReferences();
            foreach (var def in RunningMods.SelectMany(m => m.defs)) def.ResolveReferences();
            foreach (var mod in RunningMods)
                foreach (var error in mod.defs.SelectMany(d => d.ConfigErrors().Select(e => d.defName + ": " + e)))
                    Log.Error("Config error in " + error);
            BindDefOfs();
            foreach (var mod in RunningMods)
                foreach (var type in mod.assemblies.SelectMany(a => a.GetTypes()).Where(t => typeof(Mod).IsAssignableFrom(t) && !t.IsAbstract))
                    runningModClasses.Add((Mod)Activator.CreateInstance(type, mod));
            foreach (var type in GenTypes.AllTypes.Where(t => t.IsDefined(typeof(StaticConstructorOnStartup), false)))
                RuntimeHelpers.RunClassConstructor(type.TypeHandle);
        }

        private static void AddAssembly(ModContentPack pack, Assembly asm)
        {
            pack.assemblies.Add(asm);
            if (!assemblies.Contains(asm)) assemblies.Add(asm);
        }

        private static void LoadDefs(ModContentPack pack)
        {
            var dir = Path.Combine(pack.RootDir, "Defs");
            if (!Directory.Exists(dir)) return;
            foreach (var file in Directory.GetFiles(dir, "*.xml", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                foreach (var def in DirectXmlLoader.DefsFromFile(file, pack))
                {
                    def.PostLoad();
                    pack.defs.Add(def);
                    GenDefDatabase.AddDef(def);
                }
        }

        private static void BindDefOfs()
        {
            DefOfHelper.bound = true;
            foreach (var type in GenTypes.AllTypes.Where(t => t.IsDefined(typeof(DefOf), false)))
                foreach (var field in type.GetFields(BindingFlags.Static | BindingFlags.Public).Where(f => typeof(Def).IsAssignableFrom(f.FieldType)))
                {
                    var def = GenDefDatabase.GetDef(field.FieldType, field.Name);
                    if (def != null) { field.SetValue(null, def); continue; }
                    var mayRequire = field.GetCustomAttribute<MayRequireAttribute>();
                    if (mayRequire != null && !ModsConfig.IsActive(mayRequire.modId)) continue;
                    Log.Error($"Failed to find {field.FieldType.Name} named {field.Name} for {type.Name}");
                }
        }

        /// <summary>
        /// The file name is used as built, while the game also sanitizes it for the file system.
        /// </summary>
        public static string GetSettingsFilename(string modFolderName, string modHandleName) =>
            Path.Combine(ConfigFolder, $"Mod_{modFolderName}_{modHandleName}.xml");

        /// <summary>
        /// A file that fails to parse throws here, whereas the game logs a warning and falls back
        /// to new settings.
        /// </summary>
        internal static T ReadModSettings<T>(string modFolderName, string modHandleName) where T : ModSettings, new()
        {
            var settings = new T();
            var file = GetSettingsFilename(modFolderName, modHandleName);
            if (!File.Exists(file)) return settings;
            Scribe.loader.InitLoading(file);
            if (Scribe.EnterNode("ModSettings"))
            {
                settings.ExposeData();
                Scribe.ExitNode();
            }
            Scribe.loader.FinalizeLoading();
            return settings;
        }

        internal static void WriteModSettings(string modFolderName, string modHandleName, ModSettings settings)
        {
            Scribe.saver.InitSaving(GetSettingsFilename(modFolderName, modHandleName), "SettingsBlock");
            Scribe.saver.EnterNode("ModSettings");
            Scribe_Deep.SaveInto(settings);
            Scribe.saver.ExitNode();
            Scribe.saver.FinalizeSaving();
        }
    }
}
