/*
 * Produces 2D simplex noise from a permutation table that each instance builds by a fixed-seed
 * shuffle, so every instance gives the same values. Noise skews the input onto a triangular grid
 * and finds the three corners of its cell. It hashes each corner through the doubled table and
 * sums Corner's falloff-weighted gradient dot products, scaled by 70.
 */
using System;

namespace WELLEVIO
{
    /// <summary>
    /// 2D simplex noise in -1..1. Every instance samples the same field, so equal inputs give
    /// equal results (Seed relies on this).
    /// </summary>
    public class SimplexNoise
    {
        /// <summary>
        /// F2 skews x and y onto the simplex grid, and G2 unskews grid points back.
        /// </summary>
        private static readonly float F2 = 0.5f * ((float)Math.Sqrt(3) - 1);
        private static readonly float G2 = (3 - (float)Math.Sqrt(3)) / 6;
        private static readonly int[,] Gradients = { { 1, 1 }, { -1, 1 }, { 1, -1 }, { -1, -1 }, { 1, 0 }, { -1, 0 }, { 0, 1 }, { 0, -1 } };

        private readonly int[] perm = new int[512];

        public SimplexNoise()
        {
            var p = new int[256];
            for (int i = 0; i < 256; i++)
                p[i] = i;
            var shuffle = new Random(0);
            for (int i = 255; i > 0; i--)
            {
                int j = shuffle.Next(i + 1);
                (p[i], p[j]) = (p[j], p[i]);
            }
            // Doubling the table lets indices such as ii + 1 + perm[jj + 1] reach up to 511
            // without wrapping.
            for (int i = 0; i < 512; i++)
                perm[i] = p[i & 255];
        }

        public float Noise(float x, float y)
        {
            // Skew to find the simplex cell, then sum the three corners' contributions.
            float s = (x + y) * F2;
            int i = (int)Math.Floor(x + s);
            int j = (int)Math.Floor(y + s);
            float t = (i + j) * G2;
            float x0 = x - (i - t);
            float y0 = y - (j - t);
            // Below the diagonal (x0 > y0), the middle corner is one step in x; otherwise it is
            // one step in y.
            int i1 = x0 > y0 ? 1 : 0;
            int j1 = 1 - i1;
            int ii = i & 255;
            int jj = j & 255;
            float n = Corner(perm[ii + perm[jj]], x0, y0)
                + Corner(perm[ii + i1 + perm[jj + j1]], x0 - i1 + G2, y0 - j1 + G2)
                + Corner(perm[ii + 1 + perm[jj + 1]], x0 - 1 + 2 * G2, y0 - 1 + 2 * G2);
            return 70 * n;
        }

        private static float Corner(int hash, float x, float y)
        {
            float t = 0.5f - x * x - y * y;
            // A corner farther than about 0.707 makes t negative and adds nothing.
            if (t < 0)
                return 0;
            t *= t;
            return t * t * (Gradients[hash & 7, 0] * x + Gradients[hash & 7, 1] * y);
        }
    }
}
