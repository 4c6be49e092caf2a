using Verse;

namespace KurinDeluxeEditionVehicles
{
    /// <summary>Part 006's options; the one loaded copy is reached through Instance, which Mod_KurinVehicle sets.</summary>
    public class ModSettings_KurinVehicle : ModSettings
    {
        public static ModSettings_KurinVehicle Instance;

        public bool isTitanVoiceLinesActive = true;

        public override void ExposeData()
        {
            base.ExposeData();
            Scribe_Values.Look(ref isTitanVoiceLinesActive, "isTitanVoiceLinesActive", true, true);
        }
    }
}
