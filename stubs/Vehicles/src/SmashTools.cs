// Stand-in for the SmashTools library of the Vehicles framework, not the real thing.
using UnityEngine;

namespace SmashTools
{
    /// <summary>A facing in eight directions; 0 to 3 are the four of Rot4.</summary>
    public partial struct Rot8
    {
        private readonly byte rotInt;
        public Rot8(int rot) { rotInt = (byte)(((rot % 8) + 8) % 8); }
        public int AsInt => rotInt;
    }

    public class Vector3Range
    {
        public Vector3 from, to;
    }
}
