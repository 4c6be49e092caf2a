/*
 * Lays out the end-game ship site for the player faction. It pushes symbols onto the BaseGen stack
 * in reverse, so they run in the opposite order.
 */
using RimWorld;
using RimWorld.BaseGen;

namespace KurinDeluxeEdition.KurinQuests.KurinEndGameShip
{
    public class SymbolResolver_KurinEndGameShipCore : SymbolResolver
    {
        public override void Resolve(ResolveParams rp)
        {
            rp.faction = Faction.OfPlayer;
            var point = rp;
            point.rect = rp.rect.ContractedBy(2);
            // The pregen symbol gets a rect inset by 2 cells on each side, so 20x20 becomes 16x16.
            BaseGen.symbolStack.Push("symbolResolverKurinEndGameShipPregen", point, null);
            BaseGen.symbolStack.Push("ensureCanReachMapEdge", rp, null);
            var resolveVisFalse = rp;
            resolveVisFalse.clearFillageOnly = true;
            resolveVisFalse.clearRoof = true;
            BaseGen.symbolStack.Push("clear", resolveVisFalse, null);
        }
    }
}
