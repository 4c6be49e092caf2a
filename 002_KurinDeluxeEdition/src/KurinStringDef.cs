/*
 * A def holding a translatable list of strings, looked up by defName through DefDatabase.GetNamed.
 */
using System.Collections.Generic;
using Verse;

namespace KurinDeluxeEdition;

public class KurinStringDef : Def
{
    public static KurinStringDef Named(string defName) => DefDatabase<KurinStringDef>.GetNamed(defName);

    [MustTranslate, TranslationCanChangeCount]
    public List<string> stringList = new();
}
