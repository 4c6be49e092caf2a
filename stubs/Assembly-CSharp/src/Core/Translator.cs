// Stand-in for the host game (Verse), not the real thing: Translate returns the key followed by its arguments.
using System.Linq;

namespace Verse
{
    public struct TaggedString
    {
        private readonly string rawText;
        public TaggedString(string text) { rawText = text; }
        public string RawText => rawText ?? "";
        public string Resolve() => RawText;
        public int Length => RawText.Length;
        public bool NullOrEmpty() => string.IsNullOrEmpty(rawText);
        public TaggedString CapitalizeFirst() => new TaggedString(RawText.CapitalizeFirst());
        public TaggedString Trim() => new TaggedString(RawText.Trim());
        public bool Contains(string s) => RawText.Contains(s);
        public static implicit operator string(TaggedString t) => t.RawText;
        public static implicit operator TaggedString(string s) => new TaggedString(s);
        public static TaggedString operator +(TaggedString a, string b) => new TaggedString(a.RawText + b);
        public static TaggedString operator +(string a, TaggedString b) => new TaggedString(a + b.RawText);
        public static TaggedString operator +(TaggedString a, TaggedString b) => new TaggedString(a.RawText + b.RawText);
        public override string ToString() => RawText;
    }

    public partial struct NamedArgument
    {
        public object arg;
        public string label;
        public NamedArgument(object arg, string label) { this.arg = arg; this.label = label; }
        public static implicit operator NamedArgument(string s) => new NamedArgument(s, null);
        public static implicit operator NamedArgument(TaggedString s) => new NamedArgument(s.RawText, null);
        public static implicit operator NamedArgument(int i) => new NamedArgument(i, null);
        public static implicit operator NamedArgument(float f) => new NamedArgument(f, null);
        public static implicit operator NamedArgument(Def d) => new NamedArgument(d, null);
        public override string ToString() => arg?.ToString() ?? "null";
    }

    public static class Translator
    {
        public static TaggedString Translate(this string key) => new TaggedString(key);
        public static TaggedString Translate(this string key, params NamedArgument[] args) =>
            new TaggedString(args.Length == 0 ? key : key + " " + string.Join(" ", args.Select(a => a.ToString())));
        public static bool CanTranslate(this string key) => true;
        public static NamedArgument Named(this object arg, string label) => new NamedArgument(arg, label);
    }
}
