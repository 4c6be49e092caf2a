// Stand-in for the game engine (UnityEngine), not the real thing: composing rotations.
namespace UnityEngine
{
    public partial struct Quaternion
    {
        /// <summary>The rotation b followed by a (the Hamilton product).</summary>
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
    }
}
