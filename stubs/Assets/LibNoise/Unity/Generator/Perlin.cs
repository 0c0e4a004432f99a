// Stands in for the noise library's Perlin generator: fractal gradient noise, the same for the same seed.
using System;

namespace LibNoise.Unity.Generator
{
    public class Perlin
    {
        private readonly double frequency;
        private readonly double lacunarity;
        private readonly double persistence;
        private readonly int octaves;
        private readonly int seed;
        private readonly QualityMode quality;

        public Perlin(double frequency, double lacunarity, double persistence, int octaves, int seed, QualityMode quality)
        {
            this.frequency = frequency;
            this.lacunarity = lacunarity;
            this.persistence = persistence;
            this.octaves = octaves;
            this.seed = seed;
            this.quality = quality;
        }

        // Sums the octaves: each at lacunarity times the last one's frequency and persistence
        // times its amplitude, starting at frequency and 1, each with its own seed.
        public double GetValue(double x, double y, double z)
        {
            double value = 0.0;
            double amplitude = 1.0;
            x *= frequency;
            y *= frequency;
            z *= frequency;
            for (int o = 0; o < octaves; o++)
            {
                value += GradientNoise(x, y, z, seed + o) * amplitude;
                x *= lacunarity;
                y *= lacunarity;
                z *= lacunarity;
                amplitude *= persistence;
            }
            return value;
        }

        // Gradient noise: each lattice corner's gradient (one of the 12 cube edge directions, picked
        // by a hash of the corner and the seed) dotted with the offset to it, blended across the cell.
        private double GradientNoise(double x, double y, double z, int octaveSeed)
        {
            double fx = Math.Floor(x), fy = Math.Floor(y), fz = Math.Floor(z);
            int ix = (int)fx, iy = (int)fy, iz = (int)fz;
            double dx = x - fx, dy = y - fy, dz = z - fz;
            double sx = Curve(dx), sy = Curve(dy), sz = Curve(dz);

            double x00 = Lerp(Corner(ix, iy, iz, octaveSeed, dx, dy, dz), Corner(ix + 1, iy, iz, octaveSeed, dx - 1, dy, dz), sx);
            double x10 = Lerp(Corner(ix, iy + 1, iz, octaveSeed, dx, dy - 1, dz), Corner(ix + 1, iy + 1, iz, octaveSeed, dx - 1, dy - 1, dz), sx);
            double x01 = Lerp(Corner(ix, iy, iz + 1, octaveSeed, dx, dy, dz - 1), Corner(ix + 1, iy, iz + 1, octaveSeed, dx - 1, dy, dz - 1), sx);
            double x11 = Lerp(Corner(ix, iy + 1, iz + 1, octaveSeed, dx, dy - 1, dz - 1), Corner(ix + 1, iy + 1, iz + 1, octaveSeed, dx - 1, dy - 1, dz - 1), sx);
            return Lerp(Lerp(x00, x10, sy), Lerp(x01, x11, sy), sz);
        }

        // Low blends linearly, Medium with the cubic s-curve, High with the quintic one.
        private double Curve(double t)
        {
            switch (quality)
            {
                case QualityMode.Low: return t;
                case QualityMode.Medium: return t * t * (3.0 - 2.0 * t);
                default: return t * t * t * (t * (t * 6.0 - 15.0) + 10.0);
            }
        }

        private static double Lerp(double a, double b, double t)
        {
            return a + (b - a) * t;
        }

        private static double Corner(int ix, int iy, int iz, int octaveSeed, double dx, double dy, double dz)
        {
            unchecked
            {
                uint h = (uint)octaveSeed * 0x9E3779B1u;
                h ^= (uint)ix * 0x85EBCA77u;
                h = (h << 13 | h >> 19) * 5u + 0xE6546B64u;
                h ^= (uint)iy * 0xC2B2AE3Du;
                h = (h << 13 | h >> 19) * 5u + 0xE6546B64u;
                h ^= (uint)iz * 0x27D4EB2Fu;
                h ^= h >> 16;
                h *= 0x85EBCA6Bu;
                h ^= h >> 13;
                h *= 0xC2B2AE35u;
                h ^= h >> 16;
                switch (h % 12u)
                {
                    case 0: return dx + dy;
                    case 1: return -dx + dy;
                    case 2: return dx - dy;
                    case 3: return -dx - dy;
                    case 4: return dx + dz;
                    case 5: return -dx + dz;
                    case 6: return dx - dz;
                    case 7: return -dx - dz;
                    case 8: return dy + dz;
                    case 9: return -dy + dz;
                    case 10: return dy - dz;
                    default: return -dy - dz;
                }
            }
        }
    }
}
