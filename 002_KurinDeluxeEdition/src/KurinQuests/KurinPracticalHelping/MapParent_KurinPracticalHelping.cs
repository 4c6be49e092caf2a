/*
 * World object for the quest site whose icon and map material come from the owning faction's def,
 * and whose related quests show only when the player doesn't own it.
 */
using RimWorld;
using RimWorld.Planet;
using UnityEngine;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinPracticalHelping;

public class MapParent_KurinPracticalHelping : MapParent
{
    public override bool ShowRelatedQuests => Faction != Faction.OfPlayer;

    public override Texture2D ExpandingIcon => Faction.def.FactionIcon;

    public override Material Material
    {
        get
        {
            // Built on first access and reused afterwards.
            if (cachedMat == null)
            {
                cachedMat = MaterialPool.MatFrom(Faction.def.settlementTexturePath,
                    ShaderDatabase.WorldOverlayTransparentLit, Faction.Color, WorldMaterials.WorldObjectRenderQueue);
            }

            return cachedMat;
        }
    }

    private Material cachedMat;
}
