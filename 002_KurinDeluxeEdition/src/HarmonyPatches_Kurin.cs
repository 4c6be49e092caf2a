/*
 * Adds Harmony patches to the game. A postfix on the faction dialog builds request menus for one
 * faction def. Other patches change the apparel float menu, settlement map generation and three
 * ideology-conversion checks for one race. The dialog postfix links nested DiaNode menus whose
 * option actions call the private helpers further down, and those helpers run incidents, quests,
 * conditions or orbital strikes, take silver or gold, and lower goodwill. Three cooldown
 * timestamps in KurinQuests_GameComponent.State are shared: the menu reads them to disable
 * options, and the helpers set them after a request succeeds. Prices come from base numbers scaled
 * by a settings multiplier, and a settings flag chooses silver or gold for most of them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Verse;
using Verse.AI;
using RimWorld;
using RimWorld.QuestGen;
using HarmonyLib;
using AlienRace;
using UnityEngine;
using RimWorld.Planet;
using Verse.Sound;
using KurinDeluxeEdition.KurinQuests;
using KurinDeluxeEdition.KurinApparel;

namespace KurinDeluxeEdition
{
	partial class HarmonyPatches_Kurin
	{
		[HarmonyPatch(typeof(FactionDialogMaker), "FactionDialogFor")]
		public static partial class HarmonyPatches_FactionDialogFor
		{
			/// <summary>
			/// Runs after the game has built the standard dialog for a faction and adds extra
			/// request options to __result, but only for factions whose def is named
			/// Kurin_Faction_Republic. In every branch all six top-level options are inserted. They
			/// are disabled with a reason when the negotiator cannot use Social, when the faction
			/// is not an ally, when a cooldown is running, or when launchable currency is short. A
			/// disabled option still shows its label and reason but cannot be picked.
			/// </summary>
			[HarmonyPostfix]
			public static void Postfix(Pawn negotiator, Faction faction, ref DiaNode __result)
			{
				// The match is on the def name, so every faction of that def gets the menu, and
				// any other faction leaves with __result untouched.
				if (faction.def.defName == "Kurin_Faction_Republic")
				{
					// Each price is a base number times kurinCallsPriceOffsetFloat, and the int
					// cast truncates it. With a multiplier of 0.75, Icarus costs 405936 × 0.75 =
					// 304452 silver. The gold price is 40590 × 0.75 = 30442.5, which truncates to
					// 30442.
					int costIcarus = (int)(405936f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					int costIcarusGold = (int)(40590f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					// The currency words are the item defs' own labels in lower case, so they
					// follow the game's translation.
					string silver = ThingDefOf.Silver.LabelCap.ToLower();
					string gold = ThingDefOf.Gold.LabelCap.ToLower();
					TaggedString miscLabel = "KurinRequestCallMisc".Translate();
					TaggedString tradingLabel = "KurinRequestCallTradingShuttle".Translate();
					TaggedString probationerLabel = "KurinRequestCallProbationer".Translate();
					TaggedString questLabel = "KurinRequestCallQuest".Translate();
					// The Icarus label shows the gold or the silver price according to
					// isOPKurinCallsPriceGold. The same flag later picks which stock check can
					// disable the option and which currency is taken.
					TaggedString icarusLabel = ModSettings_Kurin.Instance.isOPKurinCallsPriceGold ? "KurinRequestBuyIcarus".Translate(costIcarusGold, gold) : "KurinRequestBuyIcarus".Translate(costIcarus, silver);
					TaggedString orbitalSupportLabel = "KurinRequestCallOrbitalSupport".Translate();
					// The six top-level options are created up front so that each of the three
					// branches below can insert them, either disabled or with submenus linked.
					DiaOption miscOption = new DiaOption(miscLabel);
					DiaOption tradingOption = new DiaOption(tradingLabel);
					DiaOption probationerOption = new DiaOption(probationerLabel);
					DiaOption questOption = new DiaOption(questLabel);
					// diaOption is the Icarus purchase and diaOption2 the orbital support entry;
					// both names are used throughout the allied branch.
					DiaOption diaOption = new DiaOption(icarusLabel);
					DiaOption diaOption2 = new DiaOption(orbitalSupportLabel);
					// Trading shuttles and weather share a base of 350 and are priced only in
					// silver. The other pairs keep the gold price at a tenth of the silver base,
					// for example 3200 and 320 for a probationer, or 10850 and 1085 for a strike.
					int costTradingShuttles = (int)(350f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					int costWeather = (int)(350f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					int costCondition = (int)(850f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					int costConditionGold = (int)(85f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					int costBeam = (int)(10850f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					int costBeamGold = (int)(1085f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					int costProbationer = (int)(3200f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					int costProbationerGold = (int)(320f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					int costWorker = (int)(5100f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					int costWorkerGold = (int)(510f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					int costProbationerSoldier = (int)(8000f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					int costProbationerSoldierGold = (int)(800f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					// Each cooldown is stored as an absolute tick and turned here into ticks
					// remaining, where a positive value means it is still running. If
					// kurinQuestRequestDisabledUntil is 1,260,000 and TicksAbs is 1,200,000, then
					// 60,000 ticks remain, which is one in-game day.
					int kurinQuestRequestDisabledTime = KurinQuests_GameComponent.State.kurinQuestRequestDisabledUntil - Find.TickManager.TicksAbs;
					int kurinSupportRequestDisabledTime = KurinQuests_GameComponent.State.kurinSupportRequestDisabledUntil - Find.TickManager.TicksAbs;
					// Like the two lines above, this holds the ticks remaining, computed the same
					// way, here for the shuttle cooldown.
					int kurinShuttleRequestDisabledUntil = KurinQuests_GameComponent.State.kurinShuttleRequestDisabledUntil - Find.TickManager.TicksAbs;
					// A hostile faction gets an extra peace-talks option ahead of the other six. A
					// hostile faction is never an ally, so the six options that follow are then
					// all disabled, either for Social or for the must-be-ally reason.
					if (faction.PlayerRelationKind == FactionRelationKind.Hostile)
					{
						// Peace talks are offered only while hostile and charge no currency.
						DiaOption diaOption3 = new DiaOption("KurinRequestCallPeaceTalks".Translate());
						TaggedString nodeText = "KurinRequestCallPeaceTalksNote".Translate(faction.Name);
						// Besides running its action, picking the option opens this note node. Its
						// OK button leads back to a rebuilt faction dialog.
						diaOption3.link = new DiaNode(nodeText.CapitalizeFirst())
						{
							options = 
							{
								new DiaOption("OK".Translate())
								{
									// linkLateBind builds the target node only when the button is
									// pressed, so the rebuilt dialog reads cooldowns, relations
									// and stock as they are at that moment. It does not reuse the
									// state from when this menu was made. Every back and return
									// option below works the same way.
									linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction))
								}
							}
						};
						diaOption3.action = delegate ()
						{
							// The quest is generated with a goodwill cost of 0. On success,
							// GenerateKurinQuest still starts the one-day quest cooldown.
							GenerateKurinQuest(faction, "KurinQuest_PeaceTalks", 0);
							// The three-day support cooldown, 180000 = 3 × 60000 ticks, is set
							// right after the quest call. It is the same timer that orbital
							// strikes set, and it disables both peace talks and orbital support.
							KurinQuests_GameComponent.State.kurinSupportRequestDisabledUntil = Find.TickManager.TicksAbs + 180000;
						};
						// The cooldown check comes first, so while the cooldown runs the wait time
						// is the reason shown, even when the negotiator also lacks Social.
						if (kurinSupportRequestDisabledTime > 0)
						{
							// The remaining ticks are formatted as a readable period for the
							// disabled reason.
							diaOption3.Disable("WaitTime".Translate(kurinSupportRequestDisabledTime.ToStringTicksToPeriod(true, false, true, true, false)));
						}
						else if (negotiator.skills.GetSkill(SkillDefOf.Social).TotallyDisabled)
						{
							diaOption3.Disable("WorkTypeDisablesOption".Translate(SkillDefOf.Social.label));
						}
						// Inserting at Count - 1 keeps each new option ahead of the dialog's last
						// existing option.
						__result.options.Insert(__result.options.Count - 1, diaOption3);
					}
					// A negotiator who cannot use Social gets all six options disabled with the
					// same reason, and no submenus are linked in this branch.
					if (negotiator.skills.GetSkill(SkillDefOf.Social).TotallyDisabled)
					{
						miscOption.Disable("WorkTypeDisablesOption".Translate(SkillDefOf.Social.label));
						__result.options.Insert(__result.options.Count - 1, miscOption);
						tradingOption.Disable("WorkTypeDisablesOption".Translate(SkillDefOf.Social.label));
						__result.options.Insert(__result.options.Count - 1, tradingOption);
						probationerOption.Disable("WorkTypeDisablesOption".Translate(SkillDefOf.Social.label));
						__result.options.Insert(__result.options.Count - 1, probationerOption);
						questOption.Disable("WorkTypeDisablesOption".Translate(SkillDefOf.Social.label));
						__result.options.Insert(__result.options.Count - 1, questOption);
						diaOption.Disable("WorkTypeDisablesOption".Translate(SkillDefOf.Social.label));
						__result.options.Insert(__result.options.Count - 1, diaOption);
						diaOption2.Disable("WorkTypeDisablesOption".Translate(SkillDefOf.Social.label));
						__result.options.Insert(__result.options.Count - 1, diaOption2);
					}
					else if (faction.PlayerRelationKind != FactionRelationKind.Ally)
					{
						// Non-allied factions get the same six options disabled with a
						// must-be-ally reason. Calling Disable after Insert still works because
						// the list holds the same option object.
						__result.options.Insert(__result.options.Count - 1, miscOption);
						miscOption.Disable("MustBeAlly".Translate());
						__result.options.Insert(__result.options.Count - 1, tradingOption);
						tradingOption.Disable("MustBeAlly".Translate());
						__result.options.Insert(__result.options.Count - 1, probationerOption);
						probationerOption.Disable("MustBeAlly".Translate());
						__result.options.Insert(__result.options.Count - 1, questOption);
						questOption.Disable("MustBeAlly".Translate());
						__result.options.Insert(__result.options.Count - 1, diaOption);
						diaOption.Disable("MustBeAlly".Translate());
						__result.options.Insert(__result.options.Count - 1, diaOption2);
						diaOption2.Disable("MustBeAlly".Translate());
					}
					else
					{
						// Only the active currency is tested. With the gold flag off the silver
						// check runs and the gold check is skipped, and the reverse happens with
						// the flag on.
						if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costIcarus))
						{
							// The reason shows the silver price the colony cannot launch.
							diaOption.Disable("NeedSilverLaunchable".Translate(costIcarus));
						}
						else if (ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costIcarusGold))
						{
							diaOption.Disable("NeedGoldLaunchable".Translate(costIcarusGold));
						}
						// Trading submenu. Five shuttles cost goodwill: 5 each, except the
						// reseller at 1. The same five then follow for silver, and a back option
						// closes the list.
						DiaOption diaOption4 = tradingOption;
						TaggedString nodeText = "KurinRequestCallSubjectShuttle".Translate(faction.leader);
						DiaNode diaNode = diaOption4.link = new DiaNode(nodeText.CapitalizeFirst());
						// The number in the label is the goodwill cost. The same number goes to
						// GenerateKurinTrading, so a successful shuttle lowers goodwill by it and
						// starts the shuttle cooldown.
						DiaOption diaOption5 = new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_StandardTradingShuttle.LabelCap.ToLower(), 5, "goodwill".Translate()));
						diaOption5.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						// If the incident fails, GenerateKurinTrading shows a failure message and
						// changes no goodwill or cooldown. The history event below is recorded in
						// either case.
						diaOption5.action = delegate ()
						{
							IncidentParms parms = new IncidentParms();
							GenerateKurinTrading(faction, "Kurin_StandardTradingShuttle", parms, 5);
							Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedTrading, negotiator.Named(HistoryEventArgsNames.Doer)), true);
						};
						diaNode.options.Add(diaOption5);
						DiaOption diaOption6 = new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_ExoticTradingShuttle.LabelCap.ToLower(), 5, "goodwill".Translate()));
						diaOption6.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption6.action = delegate ()
						{
							IncidentParms parms = new IncidentParms();
							GenerateKurinTrading(faction, "Kurin_ExoticTradingShuttle", parms, 5);
							Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedTrading, negotiator.Named(HistoryEventArgsNames.Doer)), true);
						};
						diaNode.options.Add(diaOption6);
						DiaOption diaOption7 = new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_FoodTradingShuttle.LabelCap.ToLower(), 5, "goodwill".Translate()));
						diaOption7.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption7.action = delegate ()
						{
							IncidentParms parms = new IncidentParms();
							GenerateKurinTrading(faction, "Kurin_FoodTradingShuttle", parms, 5);
							Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedTrading, negotiator.Named(HistoryEventArgsNames.Doer)), true);
						};
						diaNode.options.Add(diaOption7);
						DiaOption diaOption8 = new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_MedicalTradingShuttle.LabelCap.ToLower(), 5, "goodwill".Translate()));
						diaOption8.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption8.action = delegate ()
						{
							IncidentParms parms = new IncidentParms();
							GenerateKurinTrading(faction, "Kurin_MedicalTradingShuttle", parms, 5);
							Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedTrading, negotiator.Named(HistoryEventArgsNames.Doer)), true);
						};
						diaNode.options.Add(diaOption8);
						// The reseller is the one goodwill shuttle priced at 1 instead of 5.
						DiaOption diaOption9 = new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_ResellerTradingShuttle.LabelCap.ToLower(), 1, "goodwill".Translate()));
						diaOption9.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption9.action = delegate ()
						{
							IncidentParms parms = new IncidentParms();
							GenerateKurinTrading(faction, "Kurin_ResellerTradingShuttle", parms, 1);
							Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedTrading, negotiator.Named(HistoryEventArgsNames.Doer)), true);
						};
						diaNode.options.Add(diaOption9);
						// The silver variants pass 0 goodwill. A successful call still starts the
						// 20000-tick shuttle cooldown through TryAffectGoodwillWithTrading.
						DiaOption diaOption10 = new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_StandardTradingShuttle.LabelCap.ToLower(), costTradingShuttles, silver));
						diaOption10.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption10.action = delegate ()
						{
							IncidentParms parms = new IncidentParms();
							// GenerateKurinTrading reports a failed incident with a message. The
							// silver is launched only when the shuttle incident ran.
							bool arrived = GenerateKurinTrading(faction, "Kurin_StandardTradingShuttle", parms, 0);
							Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedTrading, negotiator.Named(HistoryEventArgsNames.Doer)), true);
							if (arrived)
							{
								// The home map with the most launchable silver is looked up again
								// at payment time rather than reused from menu construction.
								TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costTradingShuttles);
							}
						};
						diaNode.options.Add(diaOption10);
						DiaOption diaOption11 = new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_ExoticTradingShuttle.LabelCap.ToLower(), costTradingShuttles, silver));
						diaOption11.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption11.action = delegate ()
						{
							IncidentParms parms = new IncidentParms();
							bool arrived = GenerateKurinTrading(faction, "Kurin_ExoticTradingShuttle", parms, 0);
							Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedTrading, negotiator.Named(HistoryEventArgsNames.Doer)), true);
							if (arrived)
							{
								TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costTradingShuttles);
							}
						};
						diaNode.options.Add(diaOption11);
						DiaOption diaOption12 = new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_FoodTradingShuttle.LabelCap.ToLower(), costTradingShuttles, silver));
						diaOption12.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption12.action = delegate ()
						{
							IncidentParms parms = new IncidentParms();
							bool arrived = GenerateKurinTrading(faction, "Kurin_FoodTradingShuttle", parms, 0);
							Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedTrading, negotiator.Named(HistoryEventArgsNames.Doer)), true);
							if (arrived)
							{
								TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costTradingShuttles);
							}
						};
						diaNode.options.Add(diaOption12);
						DiaOption diaOption13 = new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_MedicalTradingShuttle.LabelCap.ToLower(), costTradingShuttles, silver));
						diaOption13.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption13.action = delegate ()
						{
							IncidentParms parms = new IncidentParms();
							bool arrived = GenerateKurinTrading(faction, "Kurin_MedicalTradingShuttle", parms, 0);
							Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedTrading, negotiator.Named(HistoryEventArgsNames.Doer)), true);
							if (arrived)
							{
								TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costTradingShuttles);
							}
						};
						diaNode.options.Add(diaOption13);
						DiaOption diaOption14 = new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_ResellerTradingShuttle.LabelCap.ToLower(), costTradingShuttles, silver));
						diaOption14.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption14.action = delegate ()
						{
							IncidentParms parms = new IncidentParms();
							bool arrived = GenerateKurinTrading(faction, "Kurin_ResellerTradingShuttle", parms, 0);
							Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedTrading, negotiator.Named(HistoryEventArgsNames.Doer)), true);
							if (arrived)
							{
								TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costTradingShuttles);
							}
						};
						diaNode.options.Add(diaOption14);
						// The back option rebuilds the faction dialog instead of returning to a
						// stored node.
						DiaOption diaOption15 = new DiaOption("GoBack".Translate());
						diaOption15.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaNode.options.Add(diaOption15);
						// All five silver shuttles share one price, so a single stock check
						// disables them together. The goodwill shuttles are not checked here.
						if (!TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costTradingShuttles))
						{
							diaOption10.Disable("NeedSilverLaunchable".Translate(costTradingShuttles));
							diaOption12.Disable("NeedSilverLaunchable".Translate(costTradingShuttles));
							diaOption13.Disable("NeedSilverLaunchable".Translate(costTradingShuttles));
							diaOption14.Disable("NeedSilverLaunchable".Translate(costTradingShuttles));
							diaOption11.Disable("NeedSilverLaunchable".Translate(costTradingShuttles));
						}
						// Picking Icarus opens this sold note, and its OK returns to a fresh
						// dialog. The purchase itself happens in the action set below.
						diaOption.link = new DiaNode("KurinRequestIcarusSold".Translate(faction.leader, faction.Name).CapitalizeFirst())
						{
							options = 
							{
								new DiaOption("OK".Translate())
								{
									linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction))
								}
							}
						};
						diaOption.action = delegate ()
						{
							IncidentParms parms = new IncidentParms();
							// The quest is generated with a goodwill cost of 0. The helper still
							// starts the quest-request cooldown on success, and the price is paid
							// only then.
							if (!GenerateKurinQuest(faction, "KurinQuest_EndGameQuest_ShipEscape", 0))
							{
								return;
							}
							if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold)
							{
								// Silver is taken from the home map with the most launchable
								// silver, as found at the moment of payment; the gold branch does
								// the same with gold.
								TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costIcarus);
							}
							else
							{
								LaunchGold(PlayerHomeMapWithMostLaunchableGold(), costIcarusGold);
							}
						};
						// In the allied branch, trading, Icarus and orbital support are inserted
						// here. Misc, probationer and quest are inserted at the end of the branch,
						// and all of them sit before the dialog's last existing option.
						__result.options.Insert(__result.options.Count - 1, tradingOption);
						__result.options.Insert(__result.options.Count - 1, diaOption);
						__result.options.Insert(__result.options.Count - 1, diaOption2);
						// Orbital support submenu: bombardment and power beam, both priced at
						// costBeam silver or costBeamGold gold.
						DiaOption diaOption16 = diaOption2;
						nodeText = "KurinRequestCallSubject".Translate(faction.leader);
						DiaNode diaNode2 = diaOption16.link = new DiaNode(nodeText.CapitalizeFirst());
						// Only the label shows a price. The action charges nothing itself, and
						// payment happens in LaunchStrike once the strike spawns.
						DiaOption diaOption17 = !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold ? new DiaOption("KurinRequestCallCost".Translate(ThingDefOf.Bombardment.LabelCap.ToLower(), costBeam, silver)) : new DiaOption("KurinRequestCallCost".Translate(ThingDefOf.Bombardment.LabelCap.ToLower(), costBeamGold, gold));
						// resolveTree closes the whole dialog tree when the option is picked. The
						// confirmation box opened by the action then stands on its own.
						diaOption17.resolveTree = true;
						diaOption17.action = delegate ()
						{
							StringBuilder stringBuilder = new StringBuilder();
							stringBuilder.AppendLine("KurinRequestStarCruiserSupportNote".Translate(ThingDefOf.Bombardment.LabelCap.ToLower()));
							// The No button only closes the box. Yes starts targeting.
							Dialog_MessageBox window = new Dialog_MessageBox(stringBuilder.ToString(), null, null, null, null, null, false, null, null, WindowLayer.Dialog);
							window.buttonAText = "No".Translate();
							window.buttonAAction = (() => 
							{
								window.Close();

							});
							window.buttonBText = "Yes".Translate();
							window.buttonBAction = (() => 
							{
								// Targeting starts from the negotiator's map. Funds are checked
								// again when a cell is chosen, since the stock may have changed
								// while the box was open.
								ChooseTargetBombardmentShort(negotiator.Map, negotiator);
							});
							Find.WindowStack.Add(window);
						};
						diaNode2.options.Add(diaOption17);
						// Same flow as the bombardment option, ending in ChooseTargetBeamShort.
						DiaOption diaOption18 = !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold ? new DiaOption("KurinRequestCallCost".Translate(ThingDefOf.PowerBeam.LabelCap.ToLower(), costBeam, silver)) : new DiaOption("KurinRequestCallCost".Translate(ThingDefOf.PowerBeam.LabelCap.ToLower(), costBeamGold, gold));
						diaOption18.resolveTree = true;
						diaOption18.action = delegate ()
						{
							StringBuilder stringBuilder = new StringBuilder();
							stringBuilder.AppendLine("KurinRequestStarCruiserSupportNote".Translate(ThingDefOf.PowerBeam.LabelCap.ToLower()));
							Dialog_MessageBox window = new Dialog_MessageBox(stringBuilder.ToString(), null, null, null, null, null, false, null, null, WindowLayer.Dialog);
							window.buttonAText = "No".Translate();
							window.buttonAAction = (() =>
							{
								window.Close();

							});
							window.buttonBText = "Yes".Translate();
							window.buttonBAction = (() =>
							{
								ChooseTargetBeamShort(negotiator.Map, negotiator);
							});
							Find.WindowStack.Add(window);
						};
						diaNode2.options.Add(diaOption18);
						DiaOption diaOption19 = new DiaOption("GoBack".Translate());
						diaOption19.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaNode2.options.Add(diaOption19);
						// Both strikes share one price, so one check in the active currency
						// disables them together.
						if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costBeam))
						{
							diaOption17.Disable("NeedSilverLaunchable".Translate(costBeam));
							diaOption18.Disable("NeedSilverLaunchable".Translate(costBeam));
						}
						else if (ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costBeamGold))
						{
							diaOption17.Disable("NeedGoldLaunchable".Translate(costBeamGold));
							diaOption18.Disable("NeedGoldLaunchable".Translate(costBeamGold));
						}
						// The support cooldown disables the orbital submenu entry as a whole, not
						// each strike inside it.
						if (kurinSupportRequestDisabledTime > 0)
						{
							diaOption2.Disable("WaitTime".Translate(kurinSupportRequestDisabledTime.ToStringTicksToPeriod(true, false, true, true, false)));
						}
						// The quest cooldown disables the misc, probationer and quest entries at
						// the top level. Their submenus are still linked below but cannot be
						// opened while the entry is disabled.
						if (kurinQuestRequestDisabledTime > 0)
						{
							miscOption.Disable("WaitTime".Translate(kurinQuestRequestDisabledTime.ToStringTicksToPeriod(true, false, true, true, false)));
							probationerOption.Disable("WaitTime".Translate(kurinQuestRequestDisabledTime.ToStringTicksToPeriod(true, false, true, true, false)));
							questOption.Disable("WaitTime".Translate(kurinQuestRequestDisabledTime.ToStringTicksToPeriod(true, false, true, true, false)));
						}
						// The shuttle cooldown disables only the trading entry.
						if (kurinShuttleRequestDisabledUntil > 0)
						{
							tradingOption.Disable("WaitTime".Translate(kurinShuttleRequestDisabledUntil.ToStringTicksToPeriod(true, false, true, true, false)));
						}
						// The misc, probationer and quest submenus each get a node with the same
						// subject text naming the faction leader.
						DiaOption diaOption20 = miscOption;
						nodeText = "KurinRequestCallSubject".Translate(faction.leader);
						DiaNode diaNode3 = diaOption20.link = new DiaNode(nodeText.CapitalizeFirst());
						DiaOption diaOption21 = probationerOption;
						nodeText = "KurinRequestCallSubject".Translate(faction.leader);
						DiaNode diaNode4 = diaOption21.link = new DiaNode(nodeText.CapitalizeFirst());
						DiaOption diaOption22 = questOption;
						nodeText = "KurinRequestCallSubject".Translate(faction.leader);
						DiaNode diaNode5 = diaOption22.link = new DiaNode(nodeText.CapitalizeFirst());
						// The weather label joins the weather def's label with the literal
						// lowercase word weather. Weather is charged in silver whatever the gold
						// flag says.
						DiaOption diaOption23 = new DiaOption("KurinRequestCallCost".Translate(WeatherDef.Named("SnowHard").LabelCap.ToLower() + " " + "Weather".ToLower(), costWeather, silver));
						diaOption23.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption23.action = delegate ()
						{
							StringBuilder stringBuilder = new StringBuilder();
							stringBuilder.AppendLine("KurinRequestWeatherNote".Translate(WeatherDef.Named("SnowHard").LabelCap.ToLower() + " " + "Weather".ToLower()));
							Dialog_MessageBox window = new Dialog_MessageBox(stringBuilder.ToString(), null, null, null, null, null, false, null, null, WindowLayer.Dialog);
							window.buttonAText = "No".Translate();
							window.buttonAAction = (() => 
							{
								window.Close();

							});
							window.buttonBText = "Yes".Translate();
							window.buttonBAction = (() =>
							{
								// Yes checks silver again at click time. The weather changes first
								// and the silver is launched after. With too little silver, only a
								// rejection message appears.
								if (TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costWeather))
								{
									CallSnowWeather(negotiator.Map);
									TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costWeather);
								}
								else
								{
									Messages.Message("NeedSilverLaunchable".Translate(costWeather), MessageTypeDefOf.RejectInput, true);
								}
							});
							Find.WindowStack.Add(window);
						};
						diaNode3.options.Add(diaOption23);
						// Rain works exactly like the hard-snow option, with the Rain def and
						// CallRainWeather.
						DiaOption diaOption24 = new DiaOption("KurinRequestCallCost".Translate(WeatherDef.Named("Rain").LabelCap.ToLower() + " " + "Weather".ToLower(), costWeather, silver));
						diaOption24.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption24.action = delegate ()
						{
							StringBuilder stringBuilder = new StringBuilder();
							stringBuilder.AppendLine("KurinRequestWeatherNote".Translate(WeatherDef.Named("Rain").LabelCap.ToLower() + " " + "Weather".ToLower()));
							Dialog_MessageBox window = new Dialog_MessageBox(stringBuilder.ToString(), null, null, null, null, null, false, null, null, WindowLayer.Dialog);
							window.buttonAText = "No".Translate();
							window.buttonAAction = (() =>
							{
								window.Close();

							});
							window.buttonBText = "Yes".Translate();
							window.buttonBAction = (() =>
							{
								if (TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costWeather))
								{
									CallRainWeather(negotiator.Map);
									TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costWeather);
								}
								else
								{
									Messages.Message("NeedSilverLaunchable".Translate(costWeather), MessageTypeDefOf.RejectInput, true);
								}
							});
							Find.WindowStack.Add(window);
						};
						diaNode3.options.Add(diaOption24);
						// Conditions are priced in the active currency. Their Yes handler only
						// checks funds and leaves both registration and payment to
						// GenerateCondition.
						DiaOption diaOption25 = !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold ? new DiaOption("KurinRequestCallCost".Translate(GameConditionDefOf.ToxicFallout.LabelCap.ToLower(), costCondition, silver)) : new DiaOption("KurinRequestCallCost".Translate(GameConditionDefOf.ToxicFallout.LabelCap.ToLower(), costConditionGold, gold));
						diaOption25.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption25.action = delegate ()
						{
							StringBuilder stringBuilder = new StringBuilder();
							stringBuilder.AppendLine("KurinRequestConditionNote".Translate(GameConditionDefOf.ToxicFallout.LabelCap.ToLower()));
							Dialog_MessageBox window = new Dialog_MessageBox(stringBuilder.ToString(), null, null, null, null, null, false, null, null, WindowLayer.Dialog);
							window.buttonAText = "No".Translate();
							window.buttonAAction = (() =>
							{
								window.Close();

							});
							window.buttonBText = "Yes".Translate();
							window.buttonBAction = (() =>
							{
								// The first test passes when the active currency covers the price.
								// Otherwise exactly one of the two else branches matches the
								// active currency and shows its message.
								if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costCondition) || ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costConditionGold))
								{
									// The 15 days are scaled by kurinCallsConditionsOffsetFloat
									// inside GenerateCondition. That helper also pays and starts
									// the quest cooldown, but only when the condition is not
									// already active.
									GenerateCondition(negotiator.Map, faction, GameConditionDefOf.ToxicFallout, 15);
								}
								else if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costCondition))
								{
									Messages.Message("NeedSilverLaunchable".Translate(costCondition), MessageTypeDefOf.RejectInput, true);
								}
								else if (ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costConditionGold))
								{
									Messages.Message("NeedGoldLaunchable".Translate(costConditionGold), MessageTypeDefOf.RejectInput, true);
								}
							});
							Find.WindowStack.Add(window);
						};
						diaNode3.options.Add(diaOption25);
						// Heat wave uses the same flow as toxic fallout, with a different
						// condition def.
						DiaOption diaOption26 = !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold ? new DiaOption("KurinRequestCallCost".Translate(GameConditionDefOf.HeatWave.LabelCap.ToLower(), costCondition, silver)) : new DiaOption("KurinRequestCallCost".Translate(GameConditionDefOf.HeatWave.LabelCap.ToLower(), costConditionGold, gold));
						diaOption26.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption26.action = delegate ()
						{
							StringBuilder stringBuilder = new StringBuilder();
							stringBuilder.AppendLine("KurinRequestConditionNote".Translate(GameConditionDefOf.HeatWave.LabelCap.ToLower()));
							Dialog_MessageBox window = new Dialog_MessageBox(stringBuilder.ToString(), null, null, null, null, null, false, null, null, WindowLayer.Dialog);
							window.buttonAText = "No".Translate();
							window.buttonAAction = (() =>
							{
								window.Close();

							});
							window.buttonBText = "Yes".Translate();
							window.buttonBAction = (() =>
							{
								if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costCondition) || ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costConditionGold))
								{
									GenerateCondition(negotiator.Map, faction, GameConditionDefOf.HeatWave, 15);
								}
								else if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costCondition))
								{
									Messages.Message("NeedSilverLaunchable".Translate(costCondition), MessageTypeDefOf.RejectInput, true);
								}
								else if (ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costConditionGold))
								{
									Messages.Message("NeedGoldLaunchable".Translate(costConditionGold), MessageTypeDefOf.RejectInput, true);
								}
							});
							Find.WindowStack.Add(window);
						};
						diaNode3.options.Add(diaOption26);
						// Volcanic winter uses the same flow again, at the same price.
						DiaOption diaOption27 = !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold ? new DiaOption("KurinRequestCallCost".Translate(GameConditionDefOf.VolcanicWinter.LabelCap.ToLower(), costCondition, silver)) : new DiaOption("KurinRequestCallCost".Translate(GameConditionDefOf.VolcanicWinter.LabelCap.ToLower(), costConditionGold, gold));
						diaOption27.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption27.action = delegate ()
						{
							StringBuilder stringBuilder = new StringBuilder();
							stringBuilder.AppendLine("KurinRequestConditionNote".Translate(GameConditionDefOf.VolcanicWinter.LabelCap.ToLower()));
							Dialog_MessageBox window = new Dialog_MessageBox(stringBuilder.ToString(), null, null, null, null, null, false, null, null, WindowLayer.Dialog);
							window.buttonAText = "No".Translate();
							window.buttonAAction = (() =>
							{
								window.Close();

							});
							window.buttonBText = "Yes".Translate();
							window.buttonBAction = (() =>
							{
								if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costCondition) || ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costConditionGold))
								{
									GenerateCondition(negotiator.Map, faction, GameConditionDefOf.VolcanicWinter, 15);
								}
								else if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costCondition))
								{
									Messages.Message("NeedSilverLaunchable".Translate(costCondition), MessageTypeDefOf.RejectInput, true);
								}
								else if (ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costConditionGold))
								{
									Messages.Message("NeedGoldLaunchable".Translate(costConditionGold), MessageTypeDefOf.RejectInput, true);
								}
							});
							Find.WindowStack.Add(window);
						};
						diaNode3.options.Add(diaOption27);
						DiaOption diaOption28 = new DiaOption("GoBack".Translate());
						diaOption28.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaNode3.options.Add(diaOption28);
						// Disabling at menu time uses the stock seen when the dialog was built.
						// The Yes handlers above repeat the check when they run.
						if (!TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costWeather))
						{
							diaOption23.Disable("NeedSilverLaunchable".Translate(costWeather));
							diaOption24.Disable("NeedSilverLaunchable".Translate(costWeather));
						}
						if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costCondition))
						{
							diaOption25.Disable("NeedSilverLaunchable".Translate(costCondition));
							diaOption26.Disable("NeedSilverLaunchable".Translate(costCondition));
							diaOption27.Disable("NeedSilverLaunchable".Translate(costCondition));
						}
						else if (ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costConditionGold))
						{
							diaOption25.Disable("NeedGoldLaunchable".Translate(costConditionGold));
							diaOption26.Disable("NeedGoldLaunchable".Translate(costConditionGold));
							diaOption27.Disable("NeedGoldLaunchable".Translate(costConditionGold));
						}
						// The goodwill probationer costs 55 goodwill. GenerateKurinIncident passes
						// it to TryAffectGoodwill on success, which lowers goodwill by 55 and
						// starts the one-day quest cooldown. No currency check ever disables this
						// option.
						DiaOption diaOption29 = new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_ProbationerJoin.LabelCap.ToLower(), 55, "goodwill".Translate()));
						diaOption29.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption29.action = delegate ()
						{
							StringBuilder stringBuilder = new StringBuilder();
							stringBuilder.AppendLine("KurinRequestProbationerNote".Translate(KurinDefOf.Kurin_ProbationerJoin.LabelCap.ToLower(), KurinDefOf.Kurin_Colonist.LabelCap.ToLower()));
							Dialog_MessageBox window = new Dialog_MessageBox(stringBuilder.ToString(), null, null, null, null, null, false, null, null, WindowLayer.Dialog);
							window.buttonAText = "No".Translate();
							window.buttonAAction = (() =>
							{
								window.Close();

							});
							window.buttonBText = "Yes".Translate();
							window.buttonBAction = (() =>
							{
								IncidentParms parms = new IncidentParms();
								GenerateKurinIncident(faction, "Kurin_ProbationerJoin", parms, 55);
								// The history event is recorded whether or not the incident ran.
								Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedProbationer, negotiator.Named(HistoryEventArgsNames.Doer)), true);
							});
							Find.WindowStack.Add(window);
						};
						diaNode4.options.Add(diaOption29);
						// The currency probationers pass 0 goodwill, so a successful incident only
						// starts the quest cooldown besides the payment.
						DiaOption diaOption30 = !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold ? new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_ProbationerJoin.LabelCap.ToLower(), costProbationer, silver)) : new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_ProbationerJoin.LabelCap.ToLower(), costProbationerGold, gold));
						diaOption30.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption30.action = delegate ()
						{
							StringBuilder stringBuilder = new StringBuilder();
							stringBuilder.AppendLine("KurinRequestProbationerNote".Translate(KurinDefOf.Kurin_ProbationerJoin.LabelCap.ToLower(), KurinDefOf.Kurin_Colonist.LabelCap.ToLower()));
							Dialog_MessageBox window = new Dialog_MessageBox(stringBuilder.ToString(), 
								null, 
								null, 
								null, 
								null, 
								null, 
								false, 
								null, 
								null, 
								WindowLayer.Dialog);
							window.buttonAText = "No".Translate();
							window.buttonAAction = (() =>
							{
								window.Close();

							});
							window.buttonBText = "Yes".Translate();
							window.buttonBAction = (() =>
							{
								IncidentParms incidentParms = new IncidentParms();
								// The incident runs before payment. Payment is then taken only if
								// it ran and the colony still holds enough of the active currency
								// at that moment.
								bool joined = GenerateKurinIncident(faction, "Kurin_ProbationerJoin", incidentParms, 0);
								Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedProbationer, negotiator.Named(HistoryEventArgsNames.Doer)), true);
								if (joined && !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costProbationer))
								{
									TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costProbationer);
								}
								else if (joined && ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costProbationerGold))
								{
									LaunchGold(PlayerHomeMapWithMostLaunchableGold(), costProbationerGold);
								}
							});
							Find.WindowStack.Add(window);
						};
						diaNode4.options.Add(diaOption30);
						// Worker, miner and farmer probationers share costWorker, the soldier has
						// its own higher price, and the Kimiri option reuses the standard
						// probationer price.
						DiaOption diaOption31 = !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold ? new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_WorkerProbationerJoin.LabelCap.ToLower(), costWorker, silver)) : new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_WorkerProbationerJoin.LabelCap.ToLower(), costWorkerGold, gold));
						diaOption31.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption31.action = delegate ()
						{
							StringBuilder stringBuilder = new StringBuilder();
							stringBuilder.AppendLine("KurinRequestProbationerNote".Translate(KurinDefOf.Kurin_WorkerProbationerJoin.LabelCap.ToLower(), KurinDefOf.Kurin_Worker.LabelCap.ToLower()));
							Dialog_MessageBox window = new Dialog_MessageBox(stringBuilder.ToString(), null, null, null, null, null, false, null, null, WindowLayer.Dialog);
							window.buttonAText = "No".Translate();
							window.buttonAAction = (() =>
							{
								window.Close();

							});
							window.buttonBText = "Yes".Translate();
							window.buttonBAction = (() =>
							{
								IncidentParms incidentParms = new IncidentParms();
								bool joined = GenerateKurinIncident(faction, "Kurin_WorkerProbationerJoin", incidentParms, 0);
								Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedProbationer, negotiator.Named(HistoryEventArgsNames.Doer)), true);
								if (joined && !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costWorker))
								{
									TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costWorker);
								}
								else if (joined && ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costWorkerGold))
								{
									LaunchGold(PlayerHomeMapWithMostLaunchableGold(), costWorkerGold);
								}
							});
							Find.WindowStack.Add(window);
						};
						diaNode4.options.Add(diaOption31);
						DiaOption diaOption32 = !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold ? new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_MinerProbationerJoin.LabelCap.ToLower(), costWorker, silver)) : new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_MinerProbationerJoin.LabelCap.ToLower(), costWorkerGold, gold));
						diaOption32.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption32.action = delegate ()
						{
							StringBuilder stringBuilder = new StringBuilder();
							stringBuilder.AppendLine("KurinRequestProbationerNote".Translate(KurinDefOf.Kurin_MinerProbationerJoin.LabelCap.ToLower(), KurinDefOf.Kurin_Miner.LabelCap.ToLower()));
							Dialog_MessageBox window = new Dialog_MessageBox(stringBuilder.ToString(), null, null, null, null, null, false, null, null, WindowLayer.Dialog);
							window.buttonAText = "No".Translate();
							window.buttonAAction = (() =>
							{
								window.Close();

							});
							window.buttonBText = "Yes".Translate();
							window.buttonBAction = (() =>
							{
								IncidentParms incidentParms = new IncidentParms();
								bool joined = GenerateKurinIncident(faction, "Kurin_MinerProbationerJoin", incidentParms, 0);
								Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedProbationer, negotiator.Named(HistoryEventArgsNames.Doer)), true);
								if (joined && !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costWorker))
								{
									TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costWorker);
								}
								else if (joined && ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costWorkerGold))
								{
									LaunchGold(PlayerHomeMapWithMostLaunchableGold(), costWorkerGold);
								}
							});
							Find.WindowStack.Add(window);
						};
						diaNode4.options.Add(diaOption32);
						DiaOption diaOption33 = !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold ? new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_FarmerProbationerJoin.LabelCap.ToLower(), costWorker, silver)) : new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_FarmerProbationerJoin.LabelCap.ToLower(), costWorkerGold, gold));
						diaOption33.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption33.action = delegate ()
						{
							StringBuilder stringBuilder = new StringBuilder();
							stringBuilder.AppendLine("KurinRequestProbationerNote".Translate(KurinDefOf.Kurin_FarmerProbationerJoin.LabelCap.ToLower(), KurinDefOf.Kurin_Farmer.LabelCap.ToLower()));
							Dialog_MessageBox window = new Dialog_MessageBox(stringBuilder.ToString(), null, null, null, null, null, false, null, null, WindowLayer.Dialog);
							window.buttonAText = "No".Translate();
							window.buttonAAction = (() =>
							{
								window.Close();

							});
							window.buttonBText = "Yes".Translate();
							window.buttonBAction = (() =>
							{
								IncidentParms incidentParms = new IncidentParms();
								bool joined = GenerateKurinIncident(faction, "Kurin_FarmerProbationerJoin", incidentParms, 0);
								Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedProbationer, negotiator.Named(HistoryEventArgsNames.Doer)), true);
								if (joined && !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costWorker))
								{
									TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costWorker);
								}
								else if (joined && ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costWorkerGold))
								{
									LaunchGold(PlayerHomeMapWithMostLaunchableGold(), costWorkerGold);
								}
							});
							Find.WindowStack.Add(window);
						};
						diaNode4.options.Add(diaOption33);
						// The soldier costs 8000 silver or 800 gold at a multiplier of 1.
						DiaOption diaOption34 = !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold ? new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_SoldierProbationerJoin.LabelCap.ToLower(), costProbationerSoldier, silver)) : new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kurin_SoldierProbationerJoin.LabelCap.ToLower(), costProbationerSoldierGold, gold));
						diaOption34.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption34.action = delegate ()
						{
							StringBuilder stringBuilder = new StringBuilder();
							stringBuilder.AppendLine("KurinRequestProbationerNote".Translate(KurinDefOf.Kurin_SoldierProbationerJoin.LabelCap.ToLower(), KurinDefOf.Kurin_Soldier.LabelCap.ToLower()));
							Dialog_MessageBox window = new Dialog_MessageBox(stringBuilder.ToString(), null, null, null, null, null, false, null, null, WindowLayer.Dialog);
							window.buttonAText = "No".Translate();
							window.buttonAAction = (() =>
							{
								window.Close();

							});
							window.buttonBText = "Yes".Translate();
							window.buttonBAction = (() =>
							{
								IncidentParms incidentParms = new IncidentParms();
								bool joined = GenerateKurinIncident(faction, "Kurin_SoldierProbationerJoin", incidentParms, 0);
								Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedProbationer, negotiator.Named(HistoryEventArgsNames.Doer)), true);
								if (joined && !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costProbationerSoldier))
								{
									TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costProbationerSoldier);
								}
								else if (joined && ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costProbationerSoldierGold))
								{
									LaunchGold(PlayerHomeMapWithMostLaunchableGold(), costProbationerSoldierGold);
								}
							});
							Find.WindowStack.Add(window);
						};
						diaNode4.options.Add(diaOption34);
						DiaOption diaOption35 = !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold ? new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kimiri_ProbationerJoin.LabelCap.ToLower(), costProbationer, silver)) : new DiaOption("KurinRequestCallCost".Translate(KurinDefOf.Kimiri_ProbationerJoin.LabelCap.ToLower(), costProbationerGold, gold));
						diaOption35.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption35.action = delegate ()
						{
							StringBuilder stringBuilder = new StringBuilder();
							// Kimiri uses its own incident and colonist def labels but records the
							// same history event as the Kurin probationers.
							stringBuilder.AppendLine("KurinRequestProbationerNote".Translate(KurinDefOf.Kimiri_ProbationerJoin.LabelCap.ToLower(), KurinDefOf.Kimiri_Colonist.LabelCap.ToLower()));
							Dialog_MessageBox window = new Dialog_MessageBox(stringBuilder.ToString(), 
								null, 
								null, 
								null, 
								null, 
								null, 
								false, 
								null, 
								null, 
								WindowLayer.Dialog);
							window.buttonAText = "No".Translate();
							window.buttonAAction = (() =>
							{
								window.Close();

							});
							window.buttonBText = "Yes".Translate();
							window.buttonBAction = (() =>
							{
								IncidentParms incidentParms = new IncidentParms();
								bool joined = GenerateKurinIncident(faction, "Kimiri_ProbationerJoin", incidentParms, 0);
								Find.HistoryEventsManager.RecordEvent(new HistoryEvent(KurinDefOf.Kurin_RequestedProbationer, negotiator.Named(HistoryEventArgsNames.Doer)), true);
								if (joined && !ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costProbationer))
								{
									TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costProbationer);
								}
								else if (joined && ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costProbationerGold))
								{
									LaunchGold(PlayerHomeMapWithMostLaunchableGold(), costProbationerGold);
								}
							});
							Find.WindowStack.Add(window);
						};
						diaNode4.options.Add(diaOption35);
						DiaOption diaOption36 = new DiaOption("GoBack".Translate());
						diaOption36.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaNode4.options.Add(diaOption36);
						// The basic and Kimiri probationers share costProbationer, so one check
						// disables both. The soldier and worker groups below get their own checks.
						if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costProbationer))
						{
							diaOption30.Disable("NeedSilverLaunchable".Translate(costProbationer));
							diaOption35.Disable("NeedSilverLaunchable".Translate(costProbationer));
						}
						else if (ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costProbationerGold))
						{
							diaOption30.Disable("NeedGoldLaunchable".Translate(costProbationerGold));
							diaOption35.Disable("NeedGoldLaunchable".Translate(costProbationerGold));
						}
						if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costProbationerSoldier))
						{
							diaOption34.Disable("NeedSilverLaunchable".Translate(costProbationerSoldier));
						}
						else if (ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costProbationerSoldierGold))
						{
							diaOption34.Disable("NeedGoldLaunchable".Translate(costProbationerSoldierGold));
						}
						if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costWorker))
						{
							diaOption31.Disable("NeedSilverLaunchable".Translate(costWorker));
							diaOption32.Disable("NeedSilverLaunchable".Translate(costWorker));
							diaOption33.Disable("NeedSilverLaunchable".Translate(costWorker));
						}
						else if (ModSettings_Kurin.Instance.isOPKurinCallsPriceGold && !ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costWorkerGold))
						{
							diaOption31.Disable("NeedGoldLaunchable".Translate(costWorkerGold));
							diaOption32.Disable("NeedGoldLaunchable".Translate(costWorkerGold));
							diaOption33.Disable("NeedGoldLaunchable".Translate(costWorkerGold));
						}
						// The quest submenu entries charge nothing. Each passes 0 goodwill, so a
						// successful call only starts the one-day quest cooldown.
						DiaOption diaOption37 = new DiaOption("KurinRequestCall".Translate(KurinDefOf.Kurin_ReceptionCamp.LabelCap.ToLower()));
						diaOption37.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption37.action = delegate ()
						{
							IncidentParms parms = new IncidentParms();
							GenerateKurinIncident(faction, "Kurin_ReceptionCamp", parms, 0);
						};
						diaNode5.options.Add(diaOption37);
						DiaOption diaOption38 = new DiaOption("KurinRequestCallTradingQuest".Translate());
						diaOption38.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption38.action = delegate ()
						{
							// This is the one entry that generates a quest rather than an
							// incident. A failure is reported inside GenerateKurinQuest.
							GenerateKurinQuest(faction, "KurinQuest_TradeRequest", 0);
						};
						diaNode5.options.Add(diaOption38);
						DiaOption diaOption39 = new DiaOption("KurinRequestCall".Translate(KurinDefOf.Kurin_EnemyCamp.LabelCap.ToLower()));
						diaOption39.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption39.action = delegate ()
						{
							IncidentParms parms = new IncidentParms();
							GenerateKurinIncident(faction, "Kurin_EnemyCamp", parms, 0);
						};
						diaNode5.options.Add(diaOption39);
						DiaOption diaOption40 = new DiaOption("KurinRequestCall".Translate(KurinDefOf.Kurin_LargeEnemyCamp.LabelCap.ToLower()));
						diaOption40.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaOption40.action = delegate ()
						{
							IncidentParms parms = new IncidentParms();
							GenerateKurinIncident(faction, "Kurin_LargeEnemyCamp", parms, 0);
						};
						diaNode5.options.Add(diaOption40);
						DiaOption diaOption41 = new DiaOption("GoBack".Translate());
						diaOption41.linkLateBind = (() => FactionDialogMaker.FactionDialogFor(negotiator, faction));
						diaNode5.options.Add(diaOption41);
						// These three entries go in last, after the trading, Icarus and orbital
						// entries inserted earlier.
						__result.options.Insert(__result.options.Count - 1, miscOption);
						__result.options.Insert(__result.options.Count - 1, probationerOption);
						__result.options.Insert(__result.options.Count - 1, questOption);
					}
				}
			}

			/// <summary>
			/// Holds the target of the most recent orbital strike. Only LaunchStrike sets it, and
			/// the spawn reads its Cell and Map right after.
			/// </summary>
			public static GlobalTargetInfo Target { get; private set; }

			/// <summary>
			/// Takes fee gold from the given map's launchable stock through
			/// TradeUtility.LaunchThingsOfType, the same way LaunchSilver takes silver.
			/// </summary>
			public static void LaunchGold(Map map, int fee)
			{

				TradeUtility.LaunchThingsOfType(ThingDefOf.Gold, fee, map, null);
			}
			
			/// <summary>
			/// Among maps that are player homes, this picks the one whose launchable gold stacks
			/// sum highest. With two homes holding 300 and 1200 launchable gold, the second is
			/// returned, and callers both check and charge that map.
			/// </summary>
			public static Map PlayerHomeMapWithMostLaunchableGold()
			{
				return (from x in Find.Maps
						where x.IsPlayerHome
						select x).MaxBy((Map x) => TradeUtility.AllLaunchableThingsForTrade(x).Where((Thing t) => t.def == ThingDefOf.Gold).Sum((Thing t) => t.stackCount));
			}
			
			/// <summary>
			/// Counts launchable gold on a single map by summing stack counts, and passes at
			/// equality: 1085 gold against a fee of 1085 is enough. A fee of 0 always passes.
			/// </summary>
			public static bool ColonyHasEnoughGold(Map map, int fee)
			{
				return TradeUtility.AllLaunchableThingsForTrade(map).Where((Thing t) => t.def == ThingDefOf.Gold).Sum((Thing t) => t.stackCount) >= fee;
			}
			
			/// <summary>
			/// Called after each successful quest or incident request. It starts the one-day quest
			/// cooldown of GenDate.TicksPerDay, 60000 ticks, even when amount is 0. It then changes
			/// the faction's goodwill toward the player by -amount, so 55 becomes a loss of 55.
			/// </summary>
			private static void TryAffectGoodwill(Faction faction, int amount)
			{
				KurinQuests_GameComponent.State.kurinQuestRequestDisabledUntil = Find.TickManager.TicksAbs + GenDate.TicksPerDay;
				faction.TryAffectGoodwillWith(Faction.OfPlayer, -amount, true, false, null, null);
			}
			
			/// <summary>
			/// Shuttle counterpart of TryAffectGoodwill. 20000 ticks is a third of a 60000-tick
			/// day, which is eight in-game hours at 2500 ticks per hour. Goodwill is lowered by
			/// amount the same way.
			/// </summary>
			private static void TryAffectGoodwillWithTrading(Faction faction, int amount)
			{
				KurinQuests_GameComponent.State.kurinShuttleRequestDisabledUntil = Find.TickManager.TicksAbs + 20000;
				faction.TryAffectGoodwillWith(Faction.OfPlayer, -amount, true, false, null, null);
			}
			
			/// <summary>
			/// Looks up the SnowHard weather def by name and starts a transition to it on
			/// Find.CurrentMap, the map being viewed.
			/// </summary>
			private static void CallSnowWeather(Map map)
			{
				WeatherDef weatherDef = WeatherDef.Named("SnowHard");
				Find.CurrentMap.weatherManager.TransitionTo(weatherDef);
			}
			
			/// <summary>
			/// Same as CallSnowWeather, with the Rain def.
			/// </summary>
			private static void CallRainWeather(Map map)
			{
				WeatherDef weatherDef = WeatherDef.Named("Rain");
				Find.CurrentMap.weatherManager.TransitionTo(weatherDef);
			}
			
			/// <summary>
			/// Registers a condition on the given map unless one of that def is already active
			/// there, then pays in the active currency and starts the one-day quest cooldown. If
			/// the condition is already active, only a failure message naming the faction leader
			/// appears and nothing is paid.
			/// </summary>
			private static void GenerateCondition(Map map, Faction faction, GameConditionDef conditionDef, int days)
			{
				if (!map.GameConditionManager.ConditionIsActive(conditionDef))
				{
					// The prices are recomputed from the same base numbers the dialog used, so
					// they equal the label's price while the multiplier is unchanged.
					int costCondition = (int)(850f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					int costConditionGold = (int)(85f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
					// The duration is days times 60000 ticks times the multiplier. With 15 days and
					// a multiplier of 0.5 that is 15 × 60000 × 0.5 = 450000 ticks.
					int duration = (int)((float)days * GenDate.TicksPerDay * ModSettings_Kurin.Instance.kurinCallsConditionsOffsetFloat);
					GameCondition condition = GameConditionMaker.MakeCondition(conditionDef, duration);
					map.GameConditionManager.RegisterCondition(condition);
					if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold)
					{
						// Payment follows registration and relies on the funds check the caller's
						// Yes handler made just before.
						TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costCondition);
					}
					else
					{
						LaunchGold(PlayerHomeMapWithMostLaunchableGold(), costConditionGold);
					}
					KurinQuests_GameComponent.State.kurinQuestRequestDisabledUntil = Find.TickManager.TicksAbs + GenDate.TicksPerDay;
				}
				else
				{
					// The message uses the leader's colored full name, the same failure text the
					// request helpers show.
					Messages.Message("KurinRequestCallFailed".Translate(faction.leader.NameFullColored), MessageTypeDefOf.RejectInput, true);
				}
			}
			
			/// <summary>
			/// Wraps the map's world parent in a GlobalTargetInfo and passes it to
			/// ChooseWorldTargetBombardment. The returned bool is not used.
			/// </summary>
			public static void ChooseTargetBombardmentShort(Map map, Pawn pawn)
			{
				ChooseWorldTargetBombardment(new GlobalTargetInfo(map.Parent), pawn);
			}
			
			/// <summary>
			/// An invalid target gives a rejection message and false. If the world object is a
			/// MapParent with a loaded map, that map is made current and the cell targeter opens.
			/// Otherwise the strike launches at once on the tile alone. Both of those cases return
			/// true, and in the first one this happens before the player has clicked anything.
			/// </summary>
			public static bool ChooseWorldTargetBombardment(GlobalTargetInfo target, Pawn pawn)
			{
				if (!target.IsValid)
				{
					Messages.Message("MessageTransportPodsDestinationIsInvalid".Translate(), MessageTypeDefOf.RejectInput, true);
					return false;
				}
				if (target.WorldObject is MapParent && ((MapParent)target.WorldObject).HasMap)
				{
					Map map = ((MapParent)target.WorldObject).Map;
					// The targeter picks cells on the current map, so this map is made current
					// first.
					Current.Game.CurrentMap = map;
					// Drop-pod destination parameters decide which cells can be chosen. The first
					// callback receives the chosen cell, checks funds again and launches. The
					// later callback switches back to the map if it still exists.
					Find.Targeter.BeginTargeting(TargetingParameters.ForDropPodsDestination(), delegate (LocalTargetInfo x)
					{
						// The prices are recomputed here from the same bases as costBeam and
						// costBeamGold in the dialog.
						int costBombard = (int)(10850f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
						int costBombardGold = (int)(1085f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
						if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold)
						{
							if (TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costBombard))
							{
								LaunchBombardment(target.Tile, x, map.uniqueID, pawn);
								return;
							}
							// Without enough of the active currency, only a message appears and
							// nothing spawns.
							Messages.Message("NeedSilverLaunchable".Translate(costBombard), MessageTypeDefOf.RejectInput, true);
						}
						else
						{
							if (ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costBombardGold))
							{
								LaunchBombardment(target.Tile, x, map.uniqueID, pawn);
								return;
							}
							Messages.Message("NeedGoldLaunchable".Translate(costBombardGold), MessageTypeDefOf.RejectInput, true);
						}
					}, null, delegate
					{
						// Find.Maps.Contains prevents switching to a map that was removed while
						// targeting was open.
						if (Find.Maps.Contains(map))
						{
							Current.Game.CurrentMap = map;
						}
					}, null, true);
					return true;
				}
				// Without a loaded map, the null local target makes LaunchStrike build its target
				// from the tile, and -1 is passed as the map id.
				LaunchBombardment(target.Tile, null, -1, pawn);
				return true;
			}

			/// <summary>
			/// Same as ChooseTargetBombardmentShort, ending in ChooseWorldTargetBeam.
			/// </summary>
			public static void ChooseTargetBeamShort(Map map, Pawn pawn)
			{
				ChooseWorldTargetBeam(new GlobalTargetInfo(map.Parent), pawn);
			}

			/// <summary>
			/// Same flow as ChooseWorldTargetBombardment, with the same price and checks, but it
			/// launches a power beam.
			/// </summary>
			public static bool ChooseWorldTargetBeam(GlobalTargetInfo target, Pawn pawn)
			{
				if (!target.IsValid)
				{
					Messages.Message("MessageTransportPodsDestinationIsInvalid".Translate(), MessageTypeDefOf.RejectInput, true);
					return false;
				}
				if (target.WorldObject is MapParent && ((MapParent)target.WorldObject).HasMap)
				{
					Map map = ((MapParent)target.WorldObject).Map;
					Current.Game.CurrentMap = map;
					Find.Targeter.BeginTargeting(TargetingParameters.ForDropPodsDestination(), delegate (LocalTargetInfo x)
					{
						int costBeam = (int)(10850f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
						int costBeamGold = (int)(1085f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
						if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold)
						{
							if (TradeUtility.ColonyHasEnoughSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costBeam))
							{
								LaunchBeam(target.Tile, x, map.uniqueID, pawn);
								return;
							}
							Messages.Message("NeedSilverLaunchable".Translate(costBeam), MessageTypeDefOf.RejectInput, true);
						}
						else
						{
							if (ColonyHasEnoughGold(PlayerHomeMapWithMostLaunchableGold(), costBeamGold))
							{
								LaunchBeam(target.Tile, x, map.uniqueID, pawn);
								return;
							}
							Messages.Message("NeedGoldLaunchable".Translate(costBeamGold), MessageTypeDefOf.RejectInput, true);
						}
					}, null, delegate
					{
						if (Find.Maps.Contains(map))
						{
							Current.Game.CurrentMap = map;
						}
					}, null, true);
					return true;
				}
				LaunchBeam(target.Tile, null, -1, pawn);
				return true;
			}


			/// <summary>
			/// Power-beam variant of LaunchStrike with its own firing message.
			/// </summary>
			public static void LaunchBeam(int tile, LocalTargetInfo target, int map, Pawn pawn)
			{
				LaunchStrike(ThingDefOf.PowerBeam, "KurinRequestStarCruiserFiringBeam", tile, target, map, pawn);
			}

			/// <summary>
			/// LaunchBeam's twin for the bombardment: same price, same support cooldown.
			/// </summary>
			public static void LaunchBombardment(int tile, LocalTargetInfo target, int map, Pawn pawn)
			{
				LaunchStrike(ThingDefOf.Bombardment, "KurinRequestStarCruiserFiringBombardment", tile, target, map, pawn);
			}

			/// <summary>
			/// Spawns the strike, then pays and starts the support cooldown. A valid local target
			/// is resolved against the map whose uniqueID equals map. An invalid one falls back to
			/// a GlobalTargetInfo for the tile. The result is stored in the static Target, and its
			/// Cell and Map tell GenSpawn where to place the strike def.
			/// </summary>
			private static void LaunchStrike(ThingDef strikeDef, string message, int tile, LocalTargetInfo target, int map, Pawn pawn)
			{
				Target = target.IsValid ? target.ToGlobalTargetInfo(Find.Maps.FirstOrDefault((Map x) => x.uniqueID == map)) : new GlobalTargetInfo(tile);
				OrbitalStrike strike = (OrbitalStrike)GenSpawn.Spawn(strikeDef, Target.Cell, Target.Map, WipeMode.Vanish);
				// The strike lasts 600 ticks, which is ten in-game seconds at 60 ticks per second.
				strike.duration = 600;
				// The negotiator pawn is recorded as the strike's instigator.
				strike.instigator = pawn;
				// The strike starts with the 600-tick duration set above.
				strike.StartStrike();
				Messages.Message(message.Translate(), MessageTypeDefOf.RejectInput, true);
				// Both strike kinds charge this one price. With a multiplier of 2, that is 21700
				// silver or 2170 gold.
				int costBeam = (int)(10850f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
				int costBeamGold = (int)(1085f * ModSettings_Kurin.Instance.kurinCallsPriceOffsetFloat);
				// Payment is taken after the strike is spawned, in whichever currency the setting
				// selects.
				if (!ModSettings_Kurin.Instance.isOPKurinCallsPriceGold)
				{
					TradeUtility.LaunchSilver(TradeUtility.PlayerHomeMapWithMostLaunchableSilver(), costBeam);
				}
				else
				{
					LaunchGold(PlayerHomeMapWithMostLaunchableGold(), costBeamGold);
				}
				// The strike starts the three-day support cooldown shared by the beam, the
				// bombardment and peace talks.
				KurinQuests_GameComponent.State.kurinSupportRequestDisabledUntil = Find.TickManager.TicksAbs + 180000;

			}

			/// <summary>
			/// Builds a Slate with the current world threat points and the faction leader as asker.
			/// It then generates the named QuestScriptDef, makes it available and sends the quest
			/// letter. Goodwill and the quest cooldown are applied only after that. Any exception
			/// along the way is logged with its message, a failure message is shown, and false is
			/// returned with no cooldown set.
			/// </summary>
			private static bool GenerateKurinQuest(Faction faction, string name, int goodwill)
			{
				try
				{
					Slate slate = new Slate();
					slate.Set("points", StorytellerUtility.DefaultThreatPointsNow(Find.World));
					slate.Set("asker", faction.leader);
					// GetNamed with true reports a missing def as an error.
					QuestUtility.SendLetterQuestAvailable(QuestUtility.GenerateQuestAndMakeAvailable(DefDatabase<QuestScriptDef>.GetNamed(name, true), slate));
					TryAffectGoodwill(faction, goodwill);
					return true;
				}
				catch (Exception ex)
				{
					Log.Error("Something went wrong during generating kurin quest. Exception message: " + ex.Message);
					Messages.Message("KurinRequestCallFailed".Translate(faction.leader.NameFullColored), MessageTypeDefOf.RejectInput, true);
					return false;
				}
			}
			
			/// <summary>
			/// Looks up the IncidentDef by name and asks its worker to execute with the given
			/// parms, which every caller passes empty. Success applies goodwill and the one-day
			/// quest cooldown and returns true. Failure shows a message naming the faction leader
			/// and returns false. Unlike GenerateKurinQuest, this method catches no exceptions.
			/// </summary>
			private static bool GenerateKurinIncident(Faction faction, string name, IncidentParms parms, int goodwill)
			{
				if (DefDatabase<IncidentDef>.GetNamed(name, true).Worker.TryExecute(parms))
				{
					TryAffectGoodwill(faction, goodwill);
					return true;
				}
				Messages.Message("KurinRequestCallFailed".Translate(faction.leader.NameFullColored), MessageTypeDefOf.RejectInput, true);
				return false;
			}
			
			/// <summary>
			/// Same as GenerateKurinIncident, but success goes through
			/// TryAffectGoodwillWithTrading, so it starts the 20000-tick shuttle cooldown instead
			/// of the quest cooldown.
			/// </summary>
			private static bool GenerateKurinTrading(Faction faction, string name, IncidentParms parms, int goodwill)
			{
				if (DefDatabase<IncidentDef>.GetNamed(name, true).Worker.TryExecute(parms))
				{
					TryAffectGoodwillWithTrading(faction, goodwill);
					return true;
				}
				Messages.Message("KurinRequestCallFailed".Translate(faction.leader.NameFullColored), MessageTypeDefOf.RejectInput, true);
				return false;
			}
		}

		/// <summary>
		/// Adjusts a pawn's right-click menu. When the clicked cell holds apparel with
		/// DefModExtension_GenderCheck that does not suit the pawn's gender, the force-wear order
		/// is replaced by a greyed-out cannot-wear entry.
		/// </summary>
		[HarmonyPatch(typeof(FloatMenuMakerMap), "AddHumanlikeOrders")]
		public static class HarmonyPatches_AddHumanlikeOrders
		{
			public static void Postfix(Vector3 clickPos, Pawn pawn, ref List<FloatMenuOption> opts)
			{
				// The click position is turned into the cell whose things are inspected.
				IntVec3 loc = IntVec3.FromVector3(clickPos);
				// A pawn without an apparel tracker leaves the menu unchanged.
				if (pawn.apparel == null)
				{
					return;
				}
				List<Thing> thingList = loc.GetThingList(pawn.Map);
				for (int i = 0; i < thingList.Count; i++)
				{
					// Only the first thing on the cell that carries the extension is handled. The
					// break at the end of this block stops the loop whether or not an option was
					// replaced.
					DefModExtension_GenderCheck genderCheck = thingList[i].def.GetModExtension<DefModExtension_GenderCheck>();
					if (genderCheck != null)
					{
						// Any thing carrying the extension must be a ThingWithComps, or this cast
						// throws.
						ThingWithComps thing = (ThingWithComps)thingList[i];
						TaggedString toCheck = "ForceWear".Translate(thing.LabelShort, thing);
						// The force-wear option is found by checking whether its label contains
						// the same translated text. If none does, nothing changes.
						FloatMenuOption toRemove = opts.FirstOrDefault((FloatMenuOption x) => x.Label.Contains(toCheck));
						if (toRemove != null)
						{
							// A male pawn is blocked when situableForMale is false, and a female
							// pawn when situableForFemale is false. Pawns of any other gender are
							// never blocked.
							if (pawn.gender == Gender.Male && !genderCheck.situableForMale)
							{
								opts.Remove(toRemove);
								// The replacement has a null action, which shows it greyed out,
								// and High priority.
								opts.Add(new FloatMenuOption("CannotWear".Translate(thing.Label, thing) + ": " + "KurinRefusesWear".Translate(pawn.NameShortColored), null, MenuOptionPriority.High, null, null, 0f, null, null));
								break;
							}
							else if (pawn.gender == Gender.Female && !genderCheck.situableForFemale)
							{
								opts.Remove(toRemove);
								opts.Add(new FloatMenuOption("CannotWear".Translate(thing.Label, thing) + ": " + "KurinRefusesWear".Translate(pawn.NameShortColored), null, MenuOptionPriority.High, null, null, 0f, null, null));
								break;
							}
						}
						break;
					}
				}
			}
		}

		/// <summary>
		/// Swaps the map generator for settlements of non-player factions whose faction def has
		/// DefModExtension_KurinSettlementGen.
		/// </summary>
		[HarmonyPatch(typeof(Settlement), "MapGeneratorDef", MethodType.Getter)]
		public static class HarmonyPatches_Settlement_MapGeneratorDef
		{
			public static void Postfix(Settlement __instance, ref MapGeneratorDef __result)
			{
				// Null settlements, settlements without a faction and player settlements keep the
				// generator the getter returned.
				if (__instance == null || __instance.Faction == null || __instance.Faction == Faction.OfPlayer)
				{
					return;
				}
				if (__instance.Faction.def.HasModExtension<DefModExtension_KurinSettlementGen>())
				{
					// The generator is looked up by name on each call, and a log line is written
					// every time the getter runs for a matching settlement.
					__result = DefDatabase<MapGeneratorDef>.GetNamed("KurinSettlement_MapGenerator", true);
					Log.Message("Generating kurin base.");
				}
			}
		}

		/// <summary>
		/// Stops the convert ability from accepting a pawn when three things hold: the pawn kind's
		/// race def is named Kurin, the pawn has the furious trait, and its ideoligion has the
		/// Kurinism meme.
		/// </summary>
		[HarmonyPatch(typeof(CompAbilityEffect_Convert), "Valid")]
		public static class HarmonyPatches_CompAbilityEffect_Convert_Valid
		{
			[HarmonyPrefix]
			public static bool Prefix(LocalTargetInfo target, ref bool __result)
			{
				// Ideo?.HasMeme(...) == true treats a pawn with no ideoligion as not matching.
				if (target != null && target.Pawn != null && target.Pawn.kindDef.race.defName == "Kurin" && target.Pawn.story.traits.HasTrait(KurinDefOf.Kurin_Trait_FuriousKurin) && target.Pawn.Ideo?.HasMeme(KurinDefOf.Kurin_Kurinism) == true)
				{
					// Setting __result to false and returning false skips the original Valid, so
					// the target is reported invalid.
					__result = false;
					return false;
				}
				// Returning true lets the original method decide for every other target.
				return true;
			}
		}

		/// <summary>
		/// Targets the overload whose last parameter is an out bool. The listener reads only the
		/// pawn and the ritual.
		/// </summary>
		[HarmonyPatch(typeof(RitualRoleAssignments), "PawnNotAssignableReason")]
		[HarmonyPatch(new Type[]
		{
			typeof(Pawn),
			typeof(RitualRole),
			typeof(Precept_Ritual),
			typeof(RitualRoleAssignments),
			typeof(TargetInfo),
			typeof(bool)
			},
			new ArgumentType[]
			{
			ArgumentType.Normal,
			ArgumentType.Normal,
			ArgumentType.Normal,
			ArgumentType.Normal,
			ArgumentType.Normal,
			ArgumentType.Out
			})]
		public static class HarmonyPatches_PawnNotAssignableReason
		{
			[HarmonyPostfix]
			public static void Listener(Pawn p, Precept_Ritual ritual, ref string __result)
			{
				// A reason is added only when the original found none, so an existing reason is
				// never replaced.
				if (__result == null)
				{
					// The ritual is matched by its source ability's def name, ConversionRitual,
					// plus the same race, trait and meme test as the convert patch.
					if (ritual?.def.sourceAbilityDef?.defName == "ConversionRitual" && p.kindDef.race.defName == "Kurin" && p.story.traits.HasTrait(KurinDefOf.Kurin_Trait_FuriousKurin) && p.Ideo?.HasMeme(KurinDefOf.Kurin_Kurinism) == true)
					{
						// A non-null reason marks the pawn as not assignable to the role.
						__result = "KurinFuriousKurinRejectsConversion".Translate();
					}
				}
			}
		}

		/// <summary>
		/// Makes the same pawns unable to receive the ConvertIdeoAttempt interaction, while every
		/// other interaction keeps the original result.
		/// </summary>
		[HarmonyPatch(typeof(InteractionUtility), "CanReceiveInteraction")]
		public static class HarmonyPatches_CanReceiveInteraction
		{
			[HarmonyPostfix]
			public static void Listener(Pawn pawn, ref bool __result, InteractionDef interactionDef)
			{
				if (pawn != null && interactionDef == KurinDefOf.ConvertIdeoAttempt && pawn.kindDef.race.defName == "Kurin" && pawn.story.traits.HasTrait(KurinDefOf.Kurin_Trait_FuriousKurin) && pawn.Ideo?.HasMeme(KurinDefOf.Kurin_Kurinism) == true)
				{
					// The result is only ever set to false here, so a false from the original
					// stays false.
					__result = false;
				}
			}
		}
	}
}
