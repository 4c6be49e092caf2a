/*
 * Resolves a missile's arrival at its destination tile. A settlement of the faction whose def is
 * "Kurin_Faction_Republic" is spared: that faction loses goodwill and the missile is removed.
 * Otherwise the strike branches on what stands on the tile. A loaded map receives a falling strike
 * thing. A tile with nothing or an unloaded site only plays a distant blast; an unloaded enemy
 * settlement is also replaced by a destroyed settlement, and quests that target it are sent
 * matching signals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using RimWorld;
using RimWorld.Planet;
using Verse;
using Verse.Sound;

namespace KurinDeluxeEditionVehicles.Dominant;

public class WorldObject_KurinDictator : WorldObject_KurinMissileBase
{
	private StringBuilder stringBuilder = new StringBuilder();

	private MapParent mapParent;

	public override void Arrived()
	{
		// Set here for the spared-settlement check; ExecuteNuke looks it up again.
		mapParent = Find.WorldObjects.MapParentAt(destinationTile);
		if (mapParent is Settlement settlement && settlement.Faction.def.defName == "Kurin_Faction_Republic")
		{
			Messages.Message("KurinDominantKurinSettlement".Translate(), MessageTypeDefOf.NeutralEvent);
			settlement.Faction.TryAffectGoodwillWith(Faction.OfPlayer, -200);
			Find.WorldObjects.Remove(this);
			return;
		}
		// A failing strike is only logged, so the missile is still removed below.
		try
		{
			ExecuteNuke();
		}
		catch (Exception ex)
		{
			Log.Warning("Something went wrong during WorldObject_KurinDictator's nuke\n" + ex);
		}
		Find.WorldObjects.Remove(this);
	}

	/// <summary>
	/// Needs mapParent to have a loaded map; ExecuteNuke calls this only when HasMap is true.
	/// </summary>
	public void DropWarheadInMap()
	{
		if (!destinationCell.IsValid)
		{
			// Without a valid target cell, the strike falls back to a central cell of the map.
			destinationCell = CellFinderLoose.TryFindCentralCell(mapParent.Map, 25, 1000);
		}
		KurinDictator_Strike strike = (KurinDictator_Strike)ThingMaker.MakeThing(ThingDef.Named("Kurin_Dictator_Missile_Strike"));
		SkyfallerMaker.SpawnSkyfaller(ThingDef.Named("Kurin_Dictator_Missile_Incoming"), strike, destinationCell, mapParent.Map);
	}

	/// <summary>
	/// Finds every '&gt;'-to-'&lt;' text in the quest's debug save output that starts with
	/// "Quest&lt;id&gt;.", e.g. "&gt;Quest7.AllEnemiesDefeated&lt;" yields
	/// "Quest7.AllEnemiesDefeated" for quest 7; duplicates can occur.
	/// </summary>
	public IEnumerable<string> DebugPossibleSignals(Quest quest)
	{
		foreach (Match match in Regex.Matches(Scribe.saver.DebugOutputFor(quest), ">(Quest" + quest.id + "\\.[a-zA-Z0-9/\\-\\.]*)<"))
		{
			yield return match.Groups[1].Value;
		}
	}

	public void ExecuteNuke()
	{
		// No map parent here: any non-player owner of another object on the tile still loses
		// goodwill.
		if (!Find.WorldObjects.AnyMapParentAt(destinationTile))
		{
			Messages.Message("KurinDominantKabumHappened".Translate(), MessageTypeDefOf.NeutralEvent);
			SoundDef.Named("Kurin_Sound_Dictator_Kabum_Distant").PlayOneShotOnCamera();
			WorldObject worldObject = Find.WorldObjects.WorldObjectAt<WorldObject>(destinationTile);
			if (worldObject != null && worldObject.Faction != null && !worldObject.Faction.IsPlayer)
			{
				worldObject.Faction.TryAffectGoodwillWith(Faction.OfPlayer, -999);
			}
			return;
		}
		mapParent = Find.WorldObjects.MapParentAt(destinationTile);
		// Applied before the map check, so it hits loaded and unloaded targets alike.
		if (mapParent.Faction != null && !mapParent.Faction.IsPlayer)
		{
			mapParent.Faction.TryAffectGoodwillWith(Faction.OfPlayer, -999);
		}
		if (mapParent.HasMap)
		{
			DropWarheadInMap();
			return;
		}
		SoundDef.Named("Kurin_Sound_Dictator_Kabum_Distant").PlayOneShotOnCamera();
		// Already destroyed: message only, with no letter, quest signals or removal.
		if (mapParent is DestroyedSettlement)
		{
			Messages.Message("KurinDominantKabumHappened".Translate(), MessageTypeDefOf.NeutralEvent);
			return;
		}
		else
		{
			Messages.Message("KurinDominantKabumHappenedSubject".Translate(mapParent.Label), mapParent, MessageTypeDefOf.NegativeEvent);
		}
		if (mapParent is Settlement settlement)
		{
			// The player's own settlement gets only the message and is kept.
			if (settlement.Faction == Faction.OfPlayer)
			{
				return;
			}
			try
			{
				stringBuilder.Clear();
				stringBuilder.Append("LetterFactionBaseDefeated".Translate(settlement.Label, ""));
				// The faction counts as defeated only if it is visible and this was its last
				// settlement.
				if (!settlement.Faction.Hidden && !HasAnyOtherSettlement(settlement))
				{
					settlement.Faction.defeated = true;
					stringBuilder.AppendLine();
					stringBuilder.AppendLine();
					stringBuilder.Append("LetterFactionBaseDefeated_FactionDestroyed".Translate(settlement.Faction.Name));
				}
				Find.LetterStack.ReceiveLetter("LetterLabelFactionBaseDefeated".Translate(), stringBuilder.ToString(), LetterDefOf.PositiveEvent, new GlobalTargetInfo(settlement.Tile));
				DestroyedSettlement destroyedSettlement = (DestroyedSettlement)WorldObjectMaker.MakeWorldObject(WorldObjectDefOf.DestroyedSettlement);
				destroyedSettlement.Tile = settlement.Tile;
				Find.WorldObjects.Add(destroyedSettlement);
			}
			catch (Exception ex)
			{
				Log.Warning("Failed to execute settlement\n" + ex);
			}
		}
		// Per open quest that targets this site, an "AllEnemiesDefeated" signal wins; otherwise
		// the first "Destroyed" signal is sent, if any.
		foreach (Quest quest in Find.QuestManager.QuestsListForReading)
		{
			if (quest.Historical || quest.dismissed || !quest.QuestLookTargets.Contains(mapParent))
			{
				continue;
			}
			string defeatedSignal = (from x in DebugPossibleSignals(quest).Distinct()
				where x.Contains("AllEnemiesDefeated")
				select x).FirstOrDefault();
			if (defeatedSignal != null)
			{
				Find.SignalManager.SendSignal(new Signal(defeatedSignal));
				continue;
			}
			string destroyedSignal = (from x in DebugPossibleSignals(quest).Distinct()
				where x.Contains("Destroyed")
				select x).FirstOrDefault();
			if (!string.IsNullOrEmpty(destroyedSignal))
			{
				Find.SignalManager.SendSignal(new Signal(destroyedSignal));
			}
		}
		if (mapParent == null)
		{
			return;
		}
		try
		{
			// The destroyed settlement added above stays on the tile after this removal.
			Find.WorldObjects.Remove(mapParent);
		}
		catch (Exception ex2)
		{
			Log.Warning("Failed to remove mapParent\n" + ex2);
		}
	}

	/// <summary>
	/// Scans all settlements by reference for another with the same faction.
	/// </summary>
	private static bool HasAnyOtherSettlement(Settlement nukedFactionBase)
	{
		List<Settlement> settlementBases = Find.WorldObjects.SettlementBases;
		for (int i = 0; i < settlementBases.Count; i++)
		{
			Settlement settlement = settlementBases[i];
			if (settlement.Faction == nukedFactionBase.Faction && settlement != nukedFactionBase)
			{
				return true;
			}
		}
		return false;
	}
}
