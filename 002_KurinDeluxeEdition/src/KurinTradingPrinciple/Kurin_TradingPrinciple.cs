/*
 * Keeps the game tick of the latest completed trade in a static History. That value is saved along
 * with the game's own History data and reset whenever a new game History is constructed.
 */
using HarmonyLib;
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinTradingPrinciple;

internal class HarmonyPatches_KurinTradingPrinciple
{
    public static History history = new History();

    [HarmonyPatch(typeof(TradeDeal), "TryExecute")]
    public static class HarmonyPatches_TryExecute
    {
        public static void Postfix(ref bool actuallyTraded)
        {
            if (!actuallyTraded)
            {
                return;
            }

            history.tickSinceLastTrading = Find.TickManager.TicksGame;
        }
    }

    [HarmonyPatch(typeof(RimWorld.History), "ExposeData")]
    public static class HarmonyPatches_ExposeData
    {
        public static void Postfix()
        {
            history.ExposeData();
        }
    }

    [HarmonyPatch(typeof(RimWorld.History), MethodType.Constructor)]
    public static class HarmonyPatches_Constructor
    {
        public static void Postfix()
        {
            history = new History();
        }
    }
}

public class History : IExposable
{
    /// <summary>
    /// -9999999 stands for no trade recorded; it is also the value loaded when a save lacks the
    /// key.
    /// </summary>
    public int tickSinceLastTrading = -9999999;

    public void ExposeData()
    {
        Scribe_Values.Look(ref tickSinceLastTrading, "tickSinceLastTrading", -9999999);
    }
}
