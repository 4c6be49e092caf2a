using Verse;

namespace KurinDeluxeEditionVehicles
{
    /// <summary>Part 006's mod class: constructed at load, it reads the part's settings.</summary>
    public class Mod_KurinVehicle : Mod
    {
        public Mod_KurinVehicle(ModContentPack content) : base(content)
        {
            ModSettings_KurinVehicle.Instance = GetSettings<ModSettings_KurinVehicle>();
        }
    }
}
