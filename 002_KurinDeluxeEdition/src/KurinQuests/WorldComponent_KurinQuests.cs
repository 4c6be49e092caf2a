/*
 * A RimWorld world component that drives periodic world events from its tick while the Republic
 * faction exists and is undefeated. Every 10000 ticks it drops a reinforcement near each downed or
 * dead Republic kurin on every live map. Once a day it turns one Republic enemy neutral and, while
 * the Republic is hostile to the player, may found a new Republic settlement. Every 150000 ticks
 * it starts the next endgame subquest, using the shared questQueue that ShuffleQueue rebuilds and
 * GetNextSubquestDef consumes. Separately, with Ideology active, it reassures furious kurins every
 * 30000 ticks.
 */
using RimWorld;
using RimWorld.Planet;
using RimWorld.QuestGen;
using System;
using System.Collections.Generic;
using System.Linq;
using Verse;

namespace KurinDeluxeEdition.KurinQuests
{
    public class WorldComponent_KurinQuests : WorldComponent
    {
        /// <summary>
        /// Set by the constructor, so it points at the component of the most recently constructed
        /// world.
        /// </summary>
        public static WorldComponent_KurinQuests Instance;
        /// <summary>
        /// Looked up again on every access; it is null when no faction of the Republic def exists,
        /// which is why every property below checks for null first.
        /// </summary>
        private Faction factionRepublic => Find.FactionManager.FirstFactionOfDef(KurinDefOf.Kurin_Faction_Republic);
        private Faction factionPlayer => Find.FactionManager.OfPlayer;

        public bool HostilityIsActive
        {
            get
            {
                if (factionRepublic != null && factionRepublic.HostileTo(factionPlayer) && !factionRepublic.defeated)
                {
                    return true;
                }
                return false;
            }
        }

        public bool KurinsPresent
        {
            get
            {
                if (factionRepublic != null && !factionRepublic.defeated)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Holds the subquest defs in random order for the next endgame pick; it is cleared and
        /// refilled on each pick.
        /// </summary>
        List<QuestScriptDef> questQueue = new List<QuestScriptDef>();

        public WorldComponent_KurinQuests(World world) : base(world)
        {
            Instance = this;
        }

        /// <summary>
        /// Only base data is saved, so questQueue starts empty after loading; this is harmless
        /// because ShuffleQueue clears and refills it before each read.
        /// </summary>
        public override void ExposeData()
        {
            base.ExposeData();
        }

        public override void WorldComponentTick()
        {
            base.WorldComponentTick();
            if (KurinsPresent)
            {
                if (Find.TickManager.TicksGame % 10000 == 0)
                {
                    try
                    {
                        foreach (Map map in Find.Maps.FindAll(map => map != null && !map.Disposed))
                        {
                            if (map != null)
                            {
                                _ = map.Center;
                                if (KurinQuests_Utility.DownedRepublicKurinsCount(map) > 0)
                                {
                                    foreach (Pawn kurin in KurinQuests_Utility.TryFindDownedRepublicKurins(map))
                                    {
                                        // Aims each drop at a random walkable cell within 24 cells
                                        // of the kurin's held position, with one TickRunnerMaker
                                        // per downed kurin.
                                        if (kurin != null) KurinQuests_Utility.DropReinfonce(CellFinder.RandomClosewalkCellNear(kurin.PositionHeld, map, 24), map, 1, KurinDefOf.Kurin_TickRunnerMaker, false);
                                    }
                                }
                                if (KurinQuests_Utility.KIARepublicKurinsCount(map) > 0)
                                {
                                    // ToList takes a snapshot first, so things spawned by the
                                    // drops cannot change the sequence being iterated.
                                    foreach (Thing kurin in KurinQuests_Utility.TryFindKIARepublicKurins(map).ToList())
                                    {
                                        if (kurin != null) KurinQuests_Utility.DropReinfonce(CellFinder.RandomClosewalkCellNear(kurin.PositionHeld, map, 24), map, 1, KurinDefOf.Kurin_TickRunnerMaker, false);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // The try wraps the loop over all maps, so an exception on one map skips
                        // the remaining maps until the next 10000-tick pass.
                        Log.Error("Something went wrong during evacuating kurins. Exception message: " + ex.Message);
                    }
                }

                // TicksPerDay is 60000, so this runs every sixth evacuation pass.
                if (Find.TickManager.TicksGame % GenDate.TicksPerDay == 0)
                {
                    if (TryFindKurinEnemyNegotiableFaction(out Faction enemyFaction))
                    {
                        // The faction found here only gates the call, because DoKurinNegotiation
                        // draws its own random faction, which may be a different one.
                        if (enemyFaction != null) DoKurinNegotiation();
                    }
                    if (HostilityIsActive)
                    {
                        List<Settlement> settlements = Find.WorldObjects.Settlements.FindAll(s => s.Faction == factionRepublic && s.Spawned && !s.Destroyed);
                        // Expansion stops once the Republic holds 12 live settlements.
                        if (settlements.Count < 12)
                        {
                            int tile = TileFinder.RandomStartingTile();
                            // This return leaves the whole tick, so the endgame and Ideology
                            // checks below do not run on this tick; every day tick is also a
                            // 30000-tick tick, and every second 150000-tick check falls on a day
                            // tick (each 300000 ticks).
                            if (!TileFinder.IsValidTileForNewSettlement(tile)) return;

                            List<Settlement> nearbySettlements = new List<Settlement>();
                            for (int i = 0; i < settlements.Count; i++)
                            {
                                Settlement settlement = settlements[i];
                                // The list holds only Republic settlements, so this keeps those
                                // within 12 traversal tiles of the candidate tile; with none that
                                // close, nothing is founded today.
                                if (!settlement.Faction.IsPlayer && settlement.Faction.def.settlementGenerationWeight != 0f && Find.WorldGrid.TraversalDistanceBetween(tile, settlement.Tile, true, int.MaxValue) <= 12)
                                {
                                    nearbySettlements.Add(settlement);
                                }
                            }
                            if (nearbySettlements.Count != 0)
                            {
                                Settlement neighbour = nearbySettlements.RandomElement<Settlement>();
                                Settlement newSettlement = (Settlement)WorldObjectMaker.MakeWorldObject(WorldObjectDefOf.Settlement);
                                // The neighbour comes from the Republic list, so the new
                                // settlement belongs to the Republic.
                                newSettlement.SetFaction(neighbour.Faction);
                                newSettlement.Tile = tile;
                                newSettlement.Name = SettlementNameGenerator.GenerateSettlementName(newSettlement, null);
                                Find.WorldObjects.Add(newSettlement);
                                Find.LetterStack.ReceiveLetter("LetterLabelKurinExpansion".Translate(), "LetterDescKurinExpansion".Translate(factionRepublic.def.pawnsPlural, factionRepublic.Name), LetterDefOf.NeutralEvent, newSettlement, null);
                                // Refreshes the world's expandable object icons so the new
                                // settlement is shown.
                                ExpandableWorldObjectsUtility.ExpandableWorldObjectsUpdate();
                            }
                        }
                    }
                }
                // 150000 ticks is two and a half days.
                if (Find.TickManager.TicksGame % 150000 == 0)
                {
                    try
                    {
                        QuestScriptDef endgameKurinQuestScriptDef = DefDatabase<QuestScriptDef>.GetNamed("KurinQuest_EndGameQuest_Core");
                        Quest questRoot = Find.QuestManager.QuestsListForReading.Find(delegate (Quest q)
                        {
                            return q.root.defName == "KurinQuest_EndGameQuest_Core";
                        });
                        Quest questSub = Find.QuestManager.QuestsListForReading.Find(delegate (Quest q)
                        {
                            return q.root.epicParent == endgameKurinQuestScriptDef && q.State == QuestState.Ongoing;
                        });
                        // A new subquest is made only while the core endgame quest is ongoing and
                        // no subquest of that epic is ongoing, so at most one runs at a time.
                        if (questRoot != null && questRoot.State == QuestState.Ongoing && questRoot.State != QuestState.NotYetAccepted && questSub == null)
                        {
                            GenerateSubquestFor(questRoot);
                        }
                    }
                    catch (Exception ex)
                    {
                        Log.Error("Something went wrong during generating kurin endgame quest. Exception message: " + ex.Message);
                    }
                }
            }
            if (factionRepublic != null)
            {
                // Accepts Ideology either by its package id or by a mod with that name.
                if (ModsConfig.IsActive("Ludeon.RimWorld.Ideology") || ModLister.HasActiveModWithName("Ideology"))
                {
                    if (Find.TickManager.TicksGame % 30000 == 0)
                    {
                        try
                        {
                            foreach (Map map in Find.Maps.FindAll(map => map != null && !map.Disposed))
                            {
                                if (map != null && KurinQuests_Utility.AllFuriousKurinsCountWithKurinism(map) > 0)
                                {
                                    foreach(Pawn furiousKurin in KurinQuests_Utility.TryFindAllFuriousKurinsWithKurinism(map))
                                    {
                                        // Each furious kurin with Kurinism gets Reassure with 0.1
                                        // on each 30000-tick pass.
                                        if (furiousKurin != null) furiousKurin.ideo.Reassure(0.1f);
                                    }
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.Error("Something went wrong during converting furious kurins back. Exception message: " + ex.Message);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks a random visible, undefeated, settlement-founding faction other than the player
        /// and Empire, whose leader exists, is not a prisoner and is not spawned, and which is not
        /// hostile to the player; returns false when none qualifies.
        /// </summary>
        public bool TryFindFactionNotHostileToPlayer(out Faction faction)
        {
            return (from x in Find.FactionManager.AllFactions
                    where !x.def.hidden && !x.IsPlayer && !x.defeated && x.leader != null && !x.leader.IsPrisoner && !x.leader.Spawned && x.def.settlementGenerationWeight > 0f && x.def.defName != "Empire" && !x.HostileTo(factionPlayer)
                    select x).TryRandomElement(out faction);
        }

        /// <summary>
        /// Uses the same leader and settlement filters as above, but requires hostility to the
        /// Republic and excludes permanent enemies of either kind.
        /// </summary>
        public bool TryFindKurinEnemyNegotiableFaction(out Faction faction)
        {
            return (from x in Find.FactionManager.AllFactions
                    where !x.def.hidden && !x.IsPlayer && !x.defeated && x.leader != null && !x.leader.IsPrisoner && !x.leader.Spawned && x.def.settlementGenerationWeight > 0f && !x.def.permanentEnemyToEveryoneExceptPlayer && x.HostileTo(factionRepublic) && !x.def.permanentEnemy && x.def.defName != "Empire"
                    select x).TryRandomElement(out faction);
        }

        public void DoKurinNegotiation()
        {
            try
            {
                if (TryFindKurinEnemyNegotiableFaction(out Faction faction))
                {
                    // Relations are stored on each faction, so both sides are set to neutral to
                    // keep them in agreement.
                    faction.RelationWith(factionRepublic, false).kind = FactionRelationKind.Neutral;
                    factionRepublic.RelationWith(faction, false).kind = FactionRelationKind.Neutral;
                    Messages.Message("KurinNegotiationNote".Translate(factionRepublic.def.pawnsPlural, factionRepublic.Name, faction.Name), MessageTypeDefOf.NeutralEvent, true);
                }
            }
            catch (Exception ex)
            {
                Log.Error("Something went wrong during negotiating with barbaric degenerates. Exception message: " + ex.Message);
            }
        }

        /// <summary>
        /// When no def is returned, nothing is generated and the next 150000-tick check tries
        /// again.
        /// </summary>
        private void GenerateSubquestFor(Quest parent)
        {
            QuestScriptDef nextSubquestDef = GetNextSubquestDef(parent);
            if (nextSubquestDef != null)
            {
                Slate slate = InitSlate();
                Quest quest = QuestUtility.GenerateQuestAndMakeAvailable(nextSubquestDef, slate);
                // Linking the parent makes the new quest count among the root's subquests, which
                // ShuffleQueue reads to avoid repeats.
                quest.parent = parent;
                if (!quest.hidden && quest.root.sendAvailableLetter)
                {
                    QuestUtility.SendLetterQuestAvailable(quest);
                }
            }
        }

        /// <summary>
        /// Only the first def of the fresh shuffle is tried; if it cannot run with current threat
        /// points, null is returned without trying the others.
        /// </summary>
        internal QuestScriptDef GetNextSubquestDef(Quest quest)
        {
            ShuffleQueue(quest);
            // First throws when no def names this root as its epic parent; the caller's try/catch
            // logs that.
            QuestScriptDef questScriptDef = questQueue.First<QuestScriptDef>();
            if (!questScriptDef.CanRun(InitSlate()))
            {
                return null;
            }
            questQueue.RemoveAt(0);
            return questScriptDef;
        }

        /// <summary>
        /// Rebuilds questQueue so its first def differs from the def of the most recent subquest
        /// when possible; with a single subquest def no other order exists, so it is used as is.
        /// </summary>
        private void ShuffleQueue(Quest quest)
        {
            questQueue.Clear();
            List<QuestScriptDef> subquests = GetAllSubquests(quest.root).ToList<QuestScriptDef>();
            if (subquests.Count == 1)
            {
                questQueue.AddRange(subquests);
                return;
            }
            QuestScriptDef latestDef = (from q in quest.GetSubquests()
                                        orderby q.appearanceTick descending
                                        select q).FirstOrDefault<Quest>()?.root;
            // Example: defs A, B and C with B most recent; orders are redrawn until one does not
            // start with B, and after 100 tries the last order is kept even if it does.
            int triesLeft = 100;
            while (triesLeft > 0)
            {
                triesLeft--;
                questQueue.Clear();
                questQueue.AddRange(subquests.InRandomOrder(null));
                if (!(latestDef != null) || questQueue.First<QuestScriptDef>() != latestDef)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Lazy query over all defs whose epicParent is the given root.
        /// </summary>
        private IEnumerable<QuestScriptDef> GetAllSubquests(QuestScriptDef parent)
        {
            return from q in DefDatabase<QuestScriptDef>.AllDefs
                   where q.epicParent == parent
                   select q;
        }

        /// <summary>
        /// Takes threat points from any player home map, or from the world when the player has
        /// none, and stores them under "points" for CanRun and quest generation.
        /// </summary>
        internal Slate InitSlate()
        {
            float points = ((Find.AnyPlayerHomeMap == null) ? StorytellerUtility.DefaultThreatPointsNow(Find.World) : StorytellerUtility.DefaultThreatPointsNow(Find.AnyPlayerHomeMap));
            Slate slate = new Slate();
            slate.Set("points", points, false);
            return slate;
        }
    }
}
