using System;
using UnityEngine;
using Drareria;

/// <summary>
/// A tileable table of random values in -1..1; the tables are drawn in turn from a shared seed.
/// </summary>
[Serializable]
public class Noise3D
{
    public static Triplet NoiseSize = Triplet.one * 32;
    public static int RandomSeed;
    static System.Random random;

    float[][][] values;

    /// <summary>
    /// Restarts the draw from RandomSeed, so the next tables repeat for the same seed.
    /// </summary>
    public static void clear()
    {
        random = new System.Random(RandomSeed);
    }

    public static Noise3D NewNoise3D()
    {
        if (random == null)
        {
            clear();
        }

        Noise3D noise = new Noise3D();
        noise.values = new float[NoiseSize.x][][];
        for (int x = 0; x < NoiseSize.x; x++)
        {
            noise.values[x] = new float[NoiseSize.y][];
            for (int y = 0; y < NoiseSize.y; y++)
            {
                noise.values[x][y] = new float[NoiseSize.z];
                for (int z = 0; z < NoiseSize.z; z++)
                {
                    noise.values[x][y][z] = (float)(random.NextDouble() * 2 - 1);
                }
            }
        }
        return noise;
    }

    // Indices wrap around the table.
    public float SampleNoise(int x, int y, int z)
    {
        return values[Drareria.TrilinearSample.Wrap(x, values.Length)][Drareria.TrilinearSample.Wrap(y, values[0].Length)][Drareria.TrilinearSample.Wrap(z, values[0][0].Length)];
    }

    public float TrilinearSample(Vector3 pos)
    {
        return Drareria.TrilinearSample.Sample(ref values, pos);
    }
}
