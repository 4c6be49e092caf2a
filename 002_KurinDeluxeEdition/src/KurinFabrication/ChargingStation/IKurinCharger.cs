/*
 * Contract for a charger that runs a fabricator-style job: start, stop or cancel processing,
 * report its stage, and hand out the product.
 */
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinFabrication.ChargingStation
{
    /// <summary>Charger of Kurin
    /// 赫の世界で定義された建造物を参照して下さい。
    /// </summary>
    public interface IKurinCharger
    {
        Thing RemoveProduct ();
        Fabricator.PrintingStage KurinFabricatorStatus ();
        void StartProcessing ();
        void StopProcessing ();
        void CancelProcessing ();
    }
}
