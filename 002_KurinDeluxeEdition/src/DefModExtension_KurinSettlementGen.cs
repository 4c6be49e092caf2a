/*
 * Def extension with no fields, so a def can carry it only as a tag.
 */
using Verse;

namespace KurinDeluxeEdition;

public class DefModExtension_KurinSettlementGen : DefModExtension
{
}
