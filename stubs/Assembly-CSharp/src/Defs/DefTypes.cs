// Stand-in for the host game, not the real thing: the def classes the parts name, with the fields they read.
// Each is partial so that the areas of the stand-in add the fields their callers read.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Verse
{
    public partial class BuildableDef : Def { }
    public partial class ThingDef : BuildableDef
    {
        public Type thingClass;
        public static ThingDef Named(string defName) => DefDatabase<ThingDef>.GetNamed(defName);
    }
    public partial class TerrainDef : BuildableDef { }
    public partial class HediffDef : Def { }
    public partial class JobDef : Def { }
    public partial class DamageDef : Def { }
    public partial class SoundDef : Def { }
    public partial class PawnKindDef : Def { }
    public partial class EffecterDef : Def { }
    public partial class FleckDef : Def { }
    public partial class ShaderTypeDef : Def { }
    public partial class BodyPartDef : Def { }
    public partial class HeadTypeDef : Def { }
    public partial class LetterDef : Def { }
    public partial class MessageTypeDef : Def { }
    public partial class ThingCategoryDef : Def { }
    public partial class WorkTypeDef : Def { }
    public partial class GeneDef : Def { }
    public partial class ColorDef : Def { public Color color = Color.white; }
    public partial class ResearchProjectDef : Def { }
    public partial class RecipeDef : Def { }
}

namespace Verse.AI
{
    public partial class DutyDef : Def { }
}

namespace RimWorld
{
    using Verse;
    public partial class BackstoryDef : Def { }
    public partial class TraitDef : Def { }
    public partial class ThingSetMakerDef : Def { }
    public partial class PawnGroupKindDef : Def { }
    public partial class HistoryEventDef : Def { }
    public partial class ThoughtDef : Def { }
    public partial class IncidentDef : Def { }
    public partial class SitePartDef : Def { }
    public partial class MemeDef : Def { }
    public partial class PreceptDef : Def { }
    public partial class InteractionDef : Def { }
    public partial class FactionDef : Def { }
    public partial class WeaponClassDef : Def { }
    public partial class TaleDef : Def { }
    public partial class StatDef : Def { }
    public partial class FleshTypeDef : Def { }
    public partial class SongDef : Def { }
    public partial class NeedDef : Def { }
    public partial class RecordDef : Def { }
    public partial class WorldObjectDef : Def { }
}
