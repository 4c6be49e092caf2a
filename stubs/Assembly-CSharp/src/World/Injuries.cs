// Stand-in for the host game (Verse/RimWorld), not the real thing: injury damage, body regions, the battle log, fire.
using System.Collections.Generic;
using RimWorld;
using UnityEngine;

namespace Verse
{
    public partial class DamageWorker_AddInjury : DamageWorker { }

    public enum BodyPartHeight : byte { Undefined, Bottom, Middle, Top }
    public enum BodyPartDepth : byte { Undefined, Inside, Outside }

    public partial class DamageDef
    {
        public bool explosionAffectOutsidePartsOnly;
        public bool externalViolence;
        /// <summary>
        /// The thing is ignored. The game also counts damage as external violence against
        /// mechanoids when externalViolenceForMechanoids is set.
        /// </summary>
        public bool ExternalViolenceFor(Thing t) => externalViolence;
    }

    public partial struct DamageInfo
    {
        public void SetBodyRegion(BodyPartHeight height = BodyPartHeight.Undefined, BodyPartDepth depth = BodyPartDepth.Undefined) { Height = height; Depth = depth; }
    }

    public partial class DamageWorker
    {
        public partial class DamageResult
        {
            public LogEntry log;
            public void AssociateWithLog(LogEntry log) { this.log = log; if (log is LogEntry_DamageResult entry) entry.result = this; }
        }
    }

    public partial class Explosion
    {
        public float GetArmorPenetrationAt(IntVec3 c) => armorPenetration >= 0f ? armorPenetration : damType.defaultArmorPenetration;
    }

    public partial struct IntVec3
    {
        /// <summary>The direction on the ground in degrees, 0 to 360, north 0 and east 90.</summary>
        public float AngleFlat => (Mathf.Atan2(x, z) * Mathf.Rad2Deg + 360f) % 360f;
    }

    public abstract partial class LogEntry { }

}

namespace RimWorld
{
    using Verse;

    public partial class BattleLogEntry_ExplosionImpact : LogEntry
    {
        public Thing initiator, recipient;
        public ThingDef weaponDef, projectileDef;
        public DamageDef damageDef;
        public BattleLogEntry_ExplosionImpact(Thing initiator, Thing recipient, ThingDef weaponDef, ThingDef projectileDef, DamageDef damageDef)
        {
            this.initiator = initiator; this.recipient = recipient; this.weaponDef = weaponDef; this.projectileDef = projectileDef; this.damageDef = damageDef;
        }
    }

    [DefOf]
    public static partial class DamageDefOf
    {
        public static DamageDef Bomb;
    }
}
