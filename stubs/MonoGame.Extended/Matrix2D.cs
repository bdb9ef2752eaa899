// Stand-in for MonoGame.Extended's Matrix2D (not served here): a 3x2 affine matrix for row vectors, written from its callers.
using Microsoft.Xna.Framework;

namespace MonoGame.Extended
{
    /// <summary>
    /// Maps (x, y) to (x * M11 + y * M21 + M31, x * M12 + y * M22 + M32); a * b applies a first, then b.
    /// </summary>
    public struct Matrix2D
    {
        public float M11, M12, M21, M22, M31, M32;

        public static readonly Matrix2D Identity = new Matrix2D(1, 0, 0, 1, 0, 0);

        public Matrix2D(float m11, float m12, float m21, float m22, float m31, float m32)
        {
            M11 = m11; M12 = m12;
            M21 = m21; M22 = m22;
            M31 = m31; M32 = m32;
        }

        public Vector2 Translation
        {
            get { return new Vector2(M31, M32); }
        }

        /// <summary>
        /// Scale, then rotation (radians), then translation.
        /// </summary>
        public static Matrix2D CreateTransform(Vector2 position, float rotation, Vector2 scale)
        {
            float cos = (float)System.Math.Cos(rotation);
            float sin = (float)System.Math.Sin(rotation);
            return new Matrix2D(cos * scale.X, sin * scale.X, -sin * scale.Y, cos * scale.Y, position.X, position.Y);
        }

        public Vector2 Transform(Vector2 p)
        {
            return new Vector2(p.X * M11 + p.Y * M21 + M31, p.X * M12 + p.Y * M22 + M32);
        }

        public static Matrix2D operator *(Matrix2D a, Matrix2D b)
        {
            return new Matrix2D(
                a.M11 * b.M11 + a.M12 * b.M21,
                a.M11 * b.M12 + a.M12 * b.M22,
                a.M21 * b.M11 + a.M22 * b.M21,
                a.M21 * b.M12 + a.M22 * b.M22,
                a.M31 * b.M11 + a.M32 * b.M21 + b.M31,
                a.M31 * b.M12 + a.M32 * b.M22 + b.M32);
        }
    }
}
