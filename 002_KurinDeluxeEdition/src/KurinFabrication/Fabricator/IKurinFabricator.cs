/*
 * Defines the contract the fabricator commands work through, along with the stage enum the
 * fabricators cycle through.
 */
using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.Fabricator
{
    /// <summary>
    /// Fabricator of Kurin
    /// 赫の世界で定義された建造物を参照して下さい。
    /// </summary>
	public interface IKurinFabricator : IStoreSettingsParent
	{
        /// <summary>
        /// Returns the product the fabricator is working toward.
        /// </summary>
        Thing RemoveProduct();
		PrintingStage KurinFabricatorStatus();
		string ProductIcon();
		void StartProcessing();
		void StartPrinting();
		void StopProcessing();
	}
    /// <summary>
    /// The integer values 0 to 3 are added to inspect-string translation keys, so reordering these
    /// changes the status text shown.
    /// </summary>
    public enum PrintingStage
    {
        Idle,
        Filling,
        Working,
        Finished,
    }
}
