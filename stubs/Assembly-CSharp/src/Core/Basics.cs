// Stand-in for the host game (Verse), not the real thing: ranges, cells, rotations, random numbers and text helpers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Verse
{
    public struct IntRange
    {
        public int min, max;
        public IntRange(int min, int max) { this.min = min; this.max = max; }
        public int RandomInRange => Rand.RangeInclusive(min, max);
        public float Average => (min + max) / 2f;
        public static IntRange zero => new IntRange(0, 0);
        public static IntRange one => new IntRange(1, 1);
        public static IntRange FromString(string s)
        {
            var p = s.Split('~');
            var a = int.Parse(p[0].Trim(), CultureInfo.InvariantCulture);
            return new IntRange(a, p.Length > 1 ? int.Parse(p[1].Trim(), CultureInfo.InvariantCulture) : a);
        }
        public override string ToString() => $"{min}~{max}";
    }

    public struct FloatRange
    {
        public float min, max;
        public FloatRange(float min, float max) { this.min = min; this.max = max; }
        public float RandomInRange => Rand.Range(min, max);
        public float Average => (min + max) / 2f;
        public float TrueMin => Math.Min(min, max);
        public float TrueMax => Math.Max(min, max);
        public bool Includes(float f) => f >= min && f <= max;
        public float LerpThroughRange(float t) => Mathf.Lerp(min, max, t);
        public static FloatRange Zero => new FloatRange(0f, 0f);
        public static FloatRange FromString(string s)
        {
            var p = s.Split('~');
            var a = float.Parse(p[0].Trim(), CultureInfo.InvariantCulture);
            return new FloatRange(a, p.Length > 1 ? float.Parse(p[1].Trim(), CultureInfo.InvariantCulture) : a);
        }
        public override string ToString() => $"{min}~{max}";
    }

    public struct IntVec2 : IEquatable<IntVec2>
    {
        public int x, z;
        public IntVec2(int x, int z) { this.x = x; this.z = z; }
        public static IntVec2 Zero => new IntVec2(0, 0);
        public static IntVec2 One => new IntVec2(1, 1);
        public int Area => x * z;
        public IntVec3 ToIntVec3 => new IntVec3(x, 0, z);
        public bool Equals(IntVec2 o) => x == o.x && z == o.z;
        public override bool Equals(object o) => o is IntVec2 v && Equals(v);
        public override int GetHashCode() => x * 397 ^ z;
        public static bool operator ==(IntVec2 a, IntVec2 b) => a.Equals(b);
        public static bool operator !=(IntVec2 a, IntVec2 b) => !a.Equals(b);
        public override string ToString() => $"({x}, {z})";
    }

    public partial struct IntVec3 : IEquatable<IntVec3>
    {
        public int x, y, z;
        public IntVec3(int x, int y, int z) { this.x = x; this.y = y; this.z = z; }
        public IntVec3(Vector3 v) { x = (int)v.x; y = 0; z = (int)v.z; }
        public static IntVec3 Zero => new IntVec3(0, 0, 0);
        public static IntVec3 North => new IntVec3(0, 0, 1);
        public static IntVec3 South => new IntVec3(0, 0, -1);
        public static IntVec3 East => new IntVec3(1, 0, 0);
        public static IntVec3 West => new IntVec3(-1, 0, 0);
        public static IntVec3 Invalid => new IntVec3(-1000, -1000, -1000);
        public bool IsValid => y >= 0;
        public IntVec2 ToIntVec2 => new IntVec2(x, z);
        public Vector3 ToVector3() => new Vector3(x, y, z);
        public Vector3 ToVector3Shifted() => new Vector3(x + 0.5f, y, z + 0.5f);
        public int LengthHorizontalSquared => x * x + z * z;
        public float LengthHorizontal => Mathf.Sqrt(LengthHorizontalSquared);
        public int LengthManhattan => Math.Abs(x) + Math.Abs(z);
        public float DistanceTo(IntVec3 o) => (this - o).LengthHorizontal;
        public int DistanceToSquared(IntVec3 o) => (this - o).LengthHorizontalSquared;
        public bool AdjacentTo8Way(IntVec3 o) => Math.Abs(x - o.x) <= 1 && Math.Abs(z - o.z) <= 1 && this != o;
        public bool AdjacentToCardinal(IntVec3 o) => Math.Abs(x - o.x) + Math.Abs(z - o.z) == 1;
        public IntVec3 RotatedBy(Rot4 rot) => rot.AsInt switch
        {
            1 => new IntVec3(z, y, -x),
            2 => new IntVec3(-x, y, -z),
            3 => new IntVec3(-z, y, x),
            _ => this,
        };
        public static IntVec3 operator +(IntVec3 a, IntVec3 b) => new IntVec3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static IntVec3 operator -(IntVec3 a, IntVec3 b) => new IntVec3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static IntVec3 operator *(IntVec3 a, int i) => new IntVec3(a.x * i, a.y * i, a.z * i);
        public static bool operator ==(IntVec3 a, IntVec3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(IntVec3 a, IntVec3 b) => !(a == b);
        public bool Equals(IntVec3 o) => this == o;
        public override bool Equals(object o) => o is IntVec3 v && v == this;
        public override int GetHashCode() => (x * 7919 + z) * 31 + y;
        public override string ToString() => $"({x}, {y}, {z})";
    }

    public partial struct Rot4 : IEquatable<Rot4>
    {
        private byte rotInt;
        public Rot4(int rot) { rotInt = (byte)(((rot % 4) + 4) % 4); }
        public static Rot4 North => new Rot4(0);
        public static Rot4 East => new Rot4(1);
        public static Rot4 South => new Rot4(2);
        public static Rot4 West => new Rot4(3);
        public static Rot4 Invalid => new Rot4 { rotInt = 200 };
        public static Rot4 Random => new Rot4(Rand.RangeInclusive(0, 3));
        public int AsInt { get => rotInt; set => rotInt = (byte)(((value % 4) + 4) % 4); }
        public float AsAngle => rotInt * 90f;
        public bool IsValid => rotInt < 4;
        public bool IsHorizontal => rotInt == 1 || rotInt == 3;
        public Rot4 Opposite => new Rot4(rotInt + 2);
        public IntVec3 FacingCell => rotInt switch { 0 => IntVec3.North, 1 => IntVec3.East, 2 => IntVec3.South, _ => IntVec3.West };
        public Vector3 AsVector2 => FacingCell.ToVector3();
        public Rot4 Rotated(RotationDirection dir) => new Rot4(rotInt + (dir == RotationDirection.Clockwise ? 1 : dir == RotationDirection.Counterclockwise ? -1 : 0));
        public static bool operator ==(Rot4 a, Rot4 b) => a.rotInt == b.rotInt;
        public static bool operator !=(Rot4 a, Rot4 b) => a.rotInt != b.rotInt;
        public bool Equals(Rot4 o) => o.rotInt == rotInt;
        public override bool Equals(object o) => o is Rot4 r && r.rotInt == rotInt;
        public override int GetHashCode() => rotInt;
        public override string ToString() => rotInt.ToString();
    }

    public enum RotationDirection { None, Clockwise, Counterclockwise, Opposite }

    /// <summary>A seeded System.Random.</summary>
    public static class Rand
    {
        private static System.Random random = new System.Random(42);
        private static readonly Stack<System.Random> stack = new Stack<System.Random>();
        public static int Seed { set => random = new System.Random(value); }
        public static float Value => (float)random.NextDouble();
        public static bool Bool => random.Next(2) == 0;
        public static int Int => random.Next();
        public static float Range(float min, float max) => max <= min ? min : min + (float)random.NextDouble() * (max - min);
        public static int Range(int min, int max) => max <= min ? min : random.Next(min, max);
        public static int RangeInclusive(int min, int max) => max <= min ? min : random.Next(min, max + 1);
        public static bool Chance(float chance) => chance >= 1f || (chance > 0f && Value < chance);
        public static int RangeSeeded(int min, int max, int seed) => max <= min ? min : new System.Random(seed).Next(min, max);
        public static void PushState() { stack.Push(random); }
        public static void PushState(int seed) { stack.Push(random); random = new System.Random(seed); }
        public static void PopState() { if (stack.Count > 0) random = stack.Pop(); }
        public static T Element<T>(T a, T b) => Bool ? a : b;
        public static T Element<T>(T a, T b, T c) => RangeInclusive(0, 2) switch { 0 => a, 1 => b, _ => c };
        public static Vector3 InsideUnitCircleVec3 { get { var a = Range(0f, 2f * Mathf.PI); var r = Mathf.Sqrt(Value); return new Vector3(Mathf.Cos(a) * r, 0f, Mathf.Sin(a) * r); } }
        public static Vector2 InsideUnitCircle { get { var v = InsideUnitCircleVec3; return new Vector2(v.x, v.z); } }
    }

    public static class GenCollection
    {
        public static T RandomElement<T>(this IEnumerable<T> source)
        {
            var list = source as IList<T> ?? source.ToList();
            return list.Count == 0 ? default : list[Rand.Range(0, list.Count)];
        }
        public static bool TryRandomElement<T>(this IEnumerable<T> source, out T result)
        {
            var list = source.ToList();
            result = list.Count == 0 ? default : list[Rand.Range(0, list.Count)];
            return list.Count > 0;
        }
        public static T RandomElementWithFallback<T>(this IEnumerable<T> source, T fallback = default) => source.TryRandomElement(out var r) ? r : fallback;
        public static T RandomElementByWeight<T>(this IEnumerable<T> source, Func<T, float> weight)
        {
            var list = source.ToList();
            var total = list.Sum(weight);
            var roll = Rand.Value * total;
            foreach (var x in list) { roll -= weight(x); if (roll <= 0f) return x; }
            return list.LastOrDefault();
        }
        public static bool TryRandomElementByWeight<T>(this IEnumerable<T> source, Func<T, float> weight, out T result)
        {
            var list = source.Where(x => weight(x) > 0f).ToList();
            result = list.Count == 0 ? default : list.RandomElementByWeight(weight);
            return list.Count > 0;
        }
        public static T MaxBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key) where TKey : IComparable<TKey> => source.OrderByDescending(key).First();
        public static T MinBy<T, TKey>(this IEnumerable<T> source, Func<T, TKey> key) where TKey : IComparable<TKey> => source.OrderBy(key).First();
        public static bool NullOrEmpty<T>(this IList<T> list) => list == null || list.Count == 0;
        public static bool NullOrEmpty<T>(this List<T> list) => list == null || list.Count == 0;
        public static void Shuffle<T>(this IList<T> list)
        {
            for (var i = list.Count - 1; i > 0; i--) { var j = Rand.RangeInclusive(0, i); (list[i], list[j]) = (list[j], list[i]); }
        }
        public static IEnumerable<T> InRandomOrder<T>(this IEnumerable<T> source, IList<T> buffer = null) { var l = source.ToList(); l.Shuffle(); return l; }
        public static void RemoveAll<K, V>(this Dictionary<K, V> dict, Predicate<KeyValuePair<K, V>> pred)
        {
            foreach (var kv in dict.Where(kv => pred(kv)).ToList()) dict.Remove(kv.Key);
        }
    }

    public static partial class GenText
    {
        public static string ToStringPercent(this float f) => (f * 100f).ToString("F0", CultureInfo.InvariantCulture) + "%";
        public static string ToStringPercent(this float f, string format) => (f * 100f).ToString(format, CultureInfo.InvariantCulture) + "%";
        public static string ToStringDecimalIfSmall(this float f) => f.ToString(Math.Abs(f) < 10f ? "0.##" : "F0", CultureInfo.InvariantCulture);
        public static string ToStringByStyle(this float f, ToStringStyle style, ToStringNumberSense sense = ToStringNumberSense.Absolute) =>
            style == ToStringStyle.PercentZero ? f.ToStringPercent() : f.ToString("0.##", CultureInfo.InvariantCulture);
        public static string CapitalizeFirst(this string s) => string.IsNullOrEmpty(s) ? s : char.ToUpperInvariant(s[0]) + s.Substring(1);
        public static bool NullOrEmpty(this string s) => string.IsNullOrEmpty(s);
        public static string ToCommaList(this IEnumerable<string> items, bool useAnd = false) => string.Join(", ", items);
        public static string ToLineList(this IEnumerable<string> items, string prefix = "") => string.Join("\n", items.Select(i => prefix + i));
        public static string Colorize(this string s, Color c) => s;
        public static string Truncate(this string s, float width) => s;
    }

    public enum ToStringStyle { Integer, FloatOne, FloatTwo, FloatMaxTwo, PercentZero, PercentOne, Money }
    public enum ToStringNumberSense { Undefined, Absolute, Offset, Factor }
}
