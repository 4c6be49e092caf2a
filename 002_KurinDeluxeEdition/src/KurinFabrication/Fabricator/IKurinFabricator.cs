using RimWorld;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.Fabricator
{
	public interface IKurinFabricator : IStoreSettingsParent
	{
        /// <summary>
        /// Returns the held product without giving it up; callers only read it.
        /// </summary>
        Thing RemoveProduct();
		PrintingStage KurinFabricatorStatus();
		string ProductIcon();
		void StartProcessing();
		void StartPrinting();
		void StopProcessing();
	}
}
