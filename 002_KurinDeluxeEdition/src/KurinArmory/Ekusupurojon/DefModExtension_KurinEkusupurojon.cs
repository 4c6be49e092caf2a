/*
 * Holds the damage type, sound and radius that the death explosion reads from a pawn's def.
 */
using Verse;

namespace KurinDeluxeEdition.KurinArmory.Ekusupurojon
{
    public class DefModExtension_KurinEkusupurojon : DefModExtension
    {
        public DamageDef damageDef;
        public SoundDef ekusupurojonSoundDef;
        public float ekusupurojonRadius;
    }
}
