// The start: runs the host's loading on the six parts, in the game's load order, and prints what each loaded.
using System;
using System.IO;
using System.Linq;
using HarmonyLib;
using Verse;

// Climbs parent folders from the build output until one holds the solution file; the parts and the
// stubs folder are all found relative to that root.
var root = AppContext.BaseDirectory;
while (!File.Exists(Path.Combine(root, "KurinDeluxeEdition.sln"))) root = Path.GetDirectoryName(root);
// A first command-line argument names the settings folder; without one, a fixed folder under the
// temp directory is used.
var configFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "kurin-example-config");
// LoadAll receives the parts in this array's order, which is not the numeric order of their folder
// names.
string[] parts = { "002_KurinDeluxeEdition", "004_KurinDeluxeEditionRoyaltyPatch", "005_KurinDeluxeEditionSettlement",
    "001_KurinDeluxeEditionSettlementHygi", "003_KurinDeluxeEditionCE", "006_KurinDeluxeEditionVehicles" };
LoadedModManager.LoadAll(Path.Combine(root, "stubs"), parts.Select(p => Path.Combine(root, p)), configFolder);

// Collected once, after every part has loaded. A method is listed under a mod when any of its
// prefixes, postfixes, transpilers or finalizers is declared in one of that mod's assemblies, so a
// method patched by two parts shows under both.
var patched = Harmony.GetAllPatchedMethods().ToList();
foreach (var mod in LoadedModManager.RunningMods)
{
    Console.WriteLine($"{mod.Name} ({mod.PackageId})");
    foreach (var asm in mod.assemblies) Console.WriteLine($"  assembly {asm.GetName().Name}");
    // Defs are counted by their runtime type name, and the groups are sorted by that name.
    foreach (var group in mod.defs.GroupBy(d => d.GetType().Name).OrderBy(g => g.Key))
        Console.WriteLine($"  {group.Count(),4} {group.Key}");
    foreach (var method in patched)
    {
        var info = Harmony.GetPatchInfo(method);
        var fromMod = info.Prefixes.Concat(info.Postfixes).Concat(info.Transpilers).Concat(info.Finalizers)
            .Where(p => mod.assemblies.Contains(p.PatchMethod.DeclaringType.Assembly)).ToList();
        if (fromMod.Count > 0) Console.WriteLine($"  patched {method.DeclaringType.FullName}.{method.Name}");
    }
}
// Errors are printed after every mod's summary, with nothing saying which mod logged them.
foreach (var error in Log.errors) Console.WriteLine("error: " + error);
