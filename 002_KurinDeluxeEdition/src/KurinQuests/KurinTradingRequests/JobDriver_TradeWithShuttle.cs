/*
 * Job that walks a pawn to a trading shuttle's interaction cell and opens the trade dialog with
 * the shuttle's trader. The dialog opens only if the pawn can talk, Social is not disabled, and
 * the shuttle can still trade.
 */
using System.Collections.Generic;
using RimWorld;
using Verse;
using Verse.AI;

namespace KurinDeluxeEdition.KurinQuests.KurinTradingRequests;

internal class JobDriver_TradeWithShuttle : JobDriver
{
	private ThingWithComps Trader => TargetThingA as ThingWithComps;

	public override bool TryMakePreToilReservations(bool errorOnFailed)
	{
		// Reserves the shuttle for a single pawn, so two colonists cannot start trading with it at
		// once.
		return pawn.Reserve(Trader, job, 1, -1, null, errorOnFailed);
	}

	protected override IEnumerable<Toil> MakeNewToils()
	{
		CompKurinTradingRequests shuttleComp = Trader.TryGetComp<CompKurinTradingRequests>();
		this.FailOnDespawnedOrNull(TargetIndex.A);
		// Ends the walk early if the shuttle lacks the comp or stops accepting trade before the
		// pawn arrives.
		yield return Toils_Goto.GotoThing(TargetIndex.A, PathEndMode.InteractionCell).FailOn((Toil to) => shuttleComp == null || !shuttleComp.kurinTradeShuttle.CanTradeNow);
		Toil trade = new Toil();
		trade.initAction = delegate
		{
			Pawn actor = trade.actor;
			if (!actor.health.capacities.CapableOf(PawnCapacityDefOf.Talking) || actor.skills.GetSkill(SkillDefOf.Social).TotallyDisabled)
			{
				JobFailReason.Is("WorkTypeDisablesOption".Translate(SkillDefOf.Social.label));
				Messages.Message("KurinMustBeCapableOfTalkingAndSocial".Translate(actor.NameShortColored, PawnCapacityDefOf.Talking.label, SkillDefOf.Social.label), MessageTypeDefOf.NegativeEvent);
			}
			else if (shuttleComp.kurinTradeShuttle.CanTradeNow)
			{
				// Trade readiness is checked again when the pawn arrives, just before the window
				// opens.
				Find.WindowStack.Add(new Dialog_Trade(actor, shuttleComp.kurinTradeShuttle));
			}
		};
		yield return trade;
	}
}
