using System;
using UnityEngine;

namespace Drareria
{
    /// <summary>
    /// Trilinear sampling of lattices: wrapped jagged float lattices and clipped flat byte volumes.
    /// </summary>
    public static class TrilinearSample
    {
        // Wraps around the lattice, so it tiles: a 64 lattice gives the same value at x and x + 64.
        public static float Sample(ref float[][][] data, Vector3 pos)
        {
            float[][][] d = data;
            return Blend((x, y, z) => d[Wrap(x, d.Length)][Wrap(y, d[0].Length)][Wrap(z, d[0][0].Length)], pos);
        }

        // Flat x-major volume (x * dims.y * dims.z + y * dims.z + z); points beyond it read outside.
        public static float SampleClipped(ref byte[] data, Triplet dims, Vector3 pos, int outside)
        {
            byte[] d = data;
            return Blend((x, y, z) => (x < 0 || y < 0 || z < 0 || x >= dims.x || y >= dims.y || z >= dims.z) ? outside : d[(x * dims.y + y) * dims.z + z], pos);
        }

        // Blends the eight lattice values around pos; at gives the value at a lattice point.
        internal static float Blend(Func<int, int, int, float> at, Vector3 pos)
        {
            int x = Mathf.FloorToInt(pos.x), y = Mathf.FloorToInt(pos.y), z = Mathf.FloorToInt(pos.z);
            float fx = pos.x - x, fy = pos.y - y, fz = pos.z - z;
            return Mathf.Lerp(
                Mathf.Lerp(Mathf.Lerp(at(x, y, z), at(x, y, z + 1), fz), Mathf.Lerp(at(x, y + 1, z), at(x, y + 1, z + 1), fz), fy),
                Mathf.Lerp(Mathf.Lerp(at(x + 1, y, z), at(x + 1, y, z + 1), fz), Mathf.Lerp(at(x + 1, y + 1, z), at(x + 1, y + 1, z + 1), fz), fy),
                fx);
        }

        internal static int Wrap(int i, int size)
        {
            return ((i % size) + size) % size;
        }
    }
}
