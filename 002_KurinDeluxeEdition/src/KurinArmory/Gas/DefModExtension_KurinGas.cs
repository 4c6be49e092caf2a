/*
 * Holds def-set options for a gas: which hediff it applies and how strongly, which flesh types,
 * races and body parts it reaches, which apparel or traits block it, and whether it burns, freezes
 * or dissolves or deals extra damage.
 */
using RimWorld;
using System.Collections.Generic;
using Verse;

namespace KurinDeluxeEdition.KurinArmory.Gas
{
    public class DefModExtension_KurinGas : DefModExtension
    {
        public HediffDef applyHediffDef;
        public float hediffSeverity;
        public bool ignoreToxicEnvironmentResistance = false;

        public List<BodyPartDef> affectedBodyPartDef;
        public List<FleshTypeDef> affectedFleshTypeDef;
        public List<string> affectedRaceDefName;

        public List<string> immunityApparelDef;
        public List<TraitDef> unaffectedTraitDef;

        public bool isIncendiary = false;
        public bool isCryo = false;
        public bool isDissolvant = false;
        public DamageDef applyDamageDef;
        public int applyDamageAmount = 0;
    }
}
