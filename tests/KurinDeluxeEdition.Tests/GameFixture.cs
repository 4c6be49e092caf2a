/*
 * Sets up one shared game load for every test in the "Game" collection and turns off parallel
 * runs, since the tests share the game's static state. The fixture walks up from the build folder
 * to the solution folder, then loads the stubs and the listed parts with a fresh config folder.
 */
using System;
using System.IO;
using System.Linq;
using Verse;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace KurinDeluxeEdition.Tests
{
    /// <summary>Loads the six parts once, the way the host does at start-up (the start's own order).</summary>
    public class GameFixture
    {
        public static readonly string[] Parts = { "002_KurinDeluxeEdition", "004_KurinDeluxeEditionRoyaltyPatch", "005_KurinDeluxeEditionSettlement",
            "001_KurinDeluxeEditionSettlementHygi", "003_KurinDeluxeEditionCE", "006_KurinDeluxeEditionVehicles" };

        /// <summary>
        /// A new GUID gives every run its own config folder.
        /// </summary>
        public readonly string ConfigFolder = Path.Combine(Path.GetTempPath(), "kurin-tests-" + Guid.NewGuid().ToString("N"));

        public GameFixture()
        {
            // The loop climbs one folder at a time until it finds the solution file.
            var root = AppContext.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "KurinDeluxeEdition.sln"))) root = Path.GetDirectoryName(root);
            LoadedModManager.LoadAll(Path.Combine(root, "stubs"), Parts.Select(p => Path.Combine(root, p)), ConfigFolder);
        }
    }

    [CollectionDefinition("Game")]
    public class GameCollection : ICollectionFixture<GameFixture> { }
}
