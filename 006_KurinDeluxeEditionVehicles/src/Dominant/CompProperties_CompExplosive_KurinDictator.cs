/*
 * Explosive properties that bind a def to CompExplosive_KurinDictator. On top of the base checks,
 * they report a config error when the parent def does not use the Normal ticker, because the
 * countdown and the wick advance in CompTick.
 */
using System.Collections.Generic;
using RimWorld;
using UnityEngine;
using Verse;
using Verse.Sound;

namespace KurinDeluxeEditionVehicles.Dominant
{
    public class CompProperties_CompExplosive_KurinDictator : CompProperties_Explosive
    {
        public CompProperties_CompExplosive_KurinDictator()
        {
            compClass = typeof(CompExplosive_KurinDictator);
        }

        public override IEnumerable<string> ConfigErrors(ThingDef parentDef)
        {
            foreach (var config in base.ConfigErrors(parentDef))
            {
                yield return config;
            }
            if (parentDef.tickerType != TickerType.Normal)
            {
                yield return "CompExplosive_KurinDictator requires Normal ticker type";
            }
        }
    }
}
