/*
 * Wraps System.Math in float and int helpers. Every random value comes from one static
 * System.Random, so all callers share a single sequence.
 */
using System;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    /// <summary>
    /// Float maths and random numbers. RandomInt includes both bounds: the game picks suffixes
    /// such as end_win1/end_win2 with RandomInt(1, 2) and patterns 0/1 with RandomInt(0, 1).
    /// </summary>
    public static class Mathf
    {
        public const float PI = (float)Math.PI;

        private static readonly System.Random random = new System.Random();

        public static float Random() { return (float)random.NextDouble(); }
        /// <summary>
        /// Maps NextDouble's 0..1 range, which excludes 1, onto min..max: Random(2, 5) gives values
        /// from 2 up to but not including 5.
        /// </summary>
        public static float Random(float min, float max) { return min + (max - min) * Random(); }
        /// <summary>
        /// Random.Next excludes its upper bound, hence max + 1: RandomInt(1, 2) calls Next(1, 3)
        /// and yields 1 or 2.
        /// </summary>
        public static int RandomInt(int min, int max) { return random.Next(min, max + 1); }
        /// <summary>
        /// Next(2) returns 0 or 1, so the result is −1 or 1.
        /// </summary>
        public static int RandomSign() { return random.Next(2) * 2 - 1; }

        public static float Sin(float v) { return (float)Math.Sin(v); }
        public static float Cos(float v) { return (float)Math.Cos(v); }
        public static float Sqrt(float v) { return (float)Math.Sqrt(v); }
        public static float Pow(float a, float b) { return (float)Math.Pow(a, b); }
        public static float Floor(float v) { return (float)Math.Floor(v); }
        public static float Round(float v) { return (float)Math.Round(v); }
        public static int FloorToInt(float v) { return (int)Math.Floor(v); }
        /// <summary>
        /// Computes exactly what FloorToInt does, through Math.Floor.
        /// </summary>
        public static int FastFloorToInt(float v) { return (int)Math.Floor(v); }
        public static int FastCeilToInt(float v) { return (int)Math.Ceiling(v); }
        /// <summary>
        /// Math.Round rounds halves to the even neighbour by default, so RoundToInt(2.5f) is 2 and
        /// RoundToInt(3.5f) is 4.
        /// </summary>
        public static int RoundToInt(float v) { return (int)Math.Round(v); }
        /// <summary>
        /// Expects min ≤ max; the lower bound is checked first, so a v below min returns min.
        /// </summary>
        public static float Clamp(float v, float min, float max) { return v < min ? min : (v > max ? max : v); }
        public static int Clamp(int v, int min, int max) { return v < min ? min : (v > max ? max : v); }
        public static float Lerp(float a, float b, float t) { return a + (b - a) * t; }

        /// <summary>Angle in radians of the line from a to b, as VectorExtensions.AngleBetween.</summary>
        public static float AngleBetweenVectors(Vector2 a, Vector2 b) { return a.AngleBetween(b); }
    }
}
