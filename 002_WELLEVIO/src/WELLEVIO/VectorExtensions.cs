using System;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public static class VectorExtensions
    {
        /// <summary>Angle in radians of the line from a to b.</summary>
        public static float AngleBetween(this Vector2 a, Vector2 b)
        {
            return (float)Math.Atan2(b.Y - a.Y, b.X - a.X);
        }

        /// <summary>The unit vector, or zero for a zero vector.</summary>
        public static Vector2 NormalizeSafe(this Vector2 v)
        {
            return v == Vector2.Zero ? Vector2.Zero : Vector2.Normalize(v);
        }

        public static Vector3 NormalizeSafe(this Vector3 v)
        {
            return v == Vector3.Zero ? Vector3.Zero : Vector3.Normalize(v);
        }
    }
}
