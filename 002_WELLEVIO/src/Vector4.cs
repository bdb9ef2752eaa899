/*
 * A sequential-layout float quadruple with only addition, subtraction and scaling. It defines no
 * == operator, so comparisons must go through the default struct Equals.
 */
using System.Runtime.InteropServices;

/// <summary>
/// Plain 4D value (colours among others) passed to and from the engine by value.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct Vector4
{
    public float x;
    public float y;
    public float z;
    public float w;

    public static readonly Vector4 ZERO = new Vector4(0.0f, 0.0f, 0.0f, 0.0f);

    public Vector4(float _x, float _y, float _z, float _w)
    {
        x = _x;
        y = _y;
        z = _z;
        w = _w;
    }

    public static Vector4 operator +(Vector4 a, Vector4 b) { return new Vector4(a.x + b.x, a.y + b.y, a.z + b.z, a.w + b.w); }
    public static Vector4 operator -(Vector4 a, Vector4 b) { return new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w); }
    /// <summary>
    /// Scales all four components, w included, so scaling a colour also scales its fourth channel.
    /// </summary>
    public static Vector4 operator *(Vector4 a, float s) { return new Vector4(a.x * s, a.y * s, a.z * s, a.w * s); }

    public override string ToString()
    {
        return "(" + x + ", " + y + ", " + z + ", " + w + ")";
    }
}
