using RimWorld;
using RimWorld.QuestGen;
using Verse;

namespace KurinDeluxeEdition.KurinQuests.KurinEndGameShip;

/// <summary>
/// Picks the endgame's next subquest and its slate as the world component does.
/// </summary>
public class QuestPart_SubquestGenerator_KurinEndGameShip : QuestPart_SubquestGenerator
{
    protected override QuestScriptDef GetNextSubquestDef() => Find.World.GetComponent<WorldComponent_KurinQuests>().GetNextSubquestDef(quest);

    protected override Slate InitSlate() => Find.World.GetComponent<WorldComponent_KurinQuests>().InitSlate();
}
