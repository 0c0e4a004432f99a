/*
 * A serializable triple of ints used as a grid size or a cell index. It is built from ints or by
 * flooring a Vector3, combined with componentwise +, - and scalar *, and compared by value through
 * == and Equals, which agree with each other and with a hash that mixes all three values.
 */
using System;
using UnityEngine;

namespace Drareria
{
    /// <summary>
    /// Three whole numbers: a grid size or a grid cell.
    /// </summary>
    [Serializable]
    public struct Triplet
    {
        public int x, y, z;

        public Triplet(int x, int y, int z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        // Takes whole cells: (1.5, -0.5, 2) becomes (1, -1, 2).
        public Triplet(Vector3 v) : this(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y), Mathf.FloorToInt(v.z))
        {
        }

        public static Triplet one
        {
            get { return new Triplet(1, 1, 1); }
        }

        public int sqrMagnitude
        {
            // The sum wraps in unchecked arithmetic once it passes int.MaxValue, for example at
            // (30000, 30000, 30000).
            get { return x * x + y * y + z * z; }
        }

        public Vector3 ToVector3()
        {
            return new Vector3(x, y, z);
        }

        public static Triplet operator +(Triplet a, Triplet b)
        {
            return new Triplet(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Triplet operator -(Triplet a, Triplet b)
        {
            return new Triplet(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Triplet operator *(Triplet a, int s)
        {
            return new Triplet(a.x * s, a.y * s, a.z * s);
        }

        public static bool operator ==(Triplet a, Triplet b)
        {
            return a.x == b.x && a.y == b.y && a.z == b.z;
        }

        public static bool operator !=(Triplet a, Triplet b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            // Only a boxed Triplet can be equal; any other object, or null, gives false.
            return obj is Triplet && this == (Triplet)obj;
        }

        public override int GetHashCode()
        {
            // Each coordinate is multiplied by its own large constant and the results are XORed;
            // the products wrap silently by default.
            return (x * 73856093) ^ (y * 19349663) ^ (z * 83492791);
        }
    }
}
