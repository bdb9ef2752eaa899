/*
 * A sequential-layout float triple with the same operations as Vector2, plus distance helpers and
 * an implicit conversion from Vector2 that sets z to 0, so 2D values can be passed wherever a
 * Vector3 is expected.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Plain 3D value passed to and from the engine by value, by ref and in arrays.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct Vector3
{
    public float x;
    public float y;
    public float z;

    public static readonly Vector3 ZERO = new Vector3(0.0f, 0.0f, 0.0f);

    /// <summary>
    /// The default z of 0 makes a two-argument call produce a point on the flat plane.
    /// </summary>
    public Vector3(float _x, float _y, float _z = 0.0f)
    {
        x = _x;
        y = _y;
        z = _z;
    }

    /// <summary>
    /// z is 0.
    /// </summary>
    public Vector3(Vector2 other)
    {
        x = other.x;
        y = other.y;
        z = 0.0f;
    }

    /// <summary>
    /// Because this conversion is implicit, Vector3 + Vector2 compiles by widening the Vector2 with
    /// z = 0.
    /// </summary>
    public static implicit operator Vector3(Vector2 other)
    {
        return new Vector3(other);
    }

    public float GetMagnitude()
    {
        return (float)Math.Sqrt(x * x + y * y + z * z);
    }

    public float GetSquaredMagnitude()
    {
        return x * x + y * y + z * z;
    }

    /// <summary>
    /// Normalises in place and returns the result; a zero vector stays zero.
    /// </summary>
    public Vector3 Normalize()
    {
        float mag = GetMagnitude();
        // A zero vector is left unchanged instead of being divided by 0. For example, (0, 3, 4)
        // becomes (0, 0.6, 0.8).
        if (mag > 0.0f)
        {
            x /= mag;
            y /= mag;
            z /= mag;
        }
        return this;
    }

    public static float DotProduct(Vector3 a, Vector3 b)
    {
        return a.x * b.x + a.y * b.y + a.z * b.z;
    }

    public static float GetDistance(Vector3 a, Vector3 b)
    {
        // Length of the difference: the distance from (0, 0, 0) to (3, 4, 0) is 5.
        return (a - b).GetMagnitude();
    }

    public static float GetSquaredDistance(Vector3 a, Vector3 b)
    {
        // Skips the square root, so callers can compare the result against a squared radius, such
        // as 4 for a radius of 2.
        return (a - b).GetSquaredMagnitude();
    }

    public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
    public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
    public static Vector3 operator *(Vector3 a, float s) { return new Vector3(a.x * s, a.y * s, a.z * s); }
    /// <summary>
    /// Lets a scalar be written on either side of the vector, giving the same result.
    /// </summary>
    public static Vector3 operator *(float s, Vector3 a) { return new Vector3(a.x * s, a.y * s, a.z * s); }
    public static Vector3 operator /(Vector3 a, float s) { return new Vector3(a.x / s, a.y / s, a.z / s); }
    public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
    public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }

    public override bool Equals(object obj)
    {
        return obj is Vector3 && this == (Vector3)obj;
    }

    public override int GetHashCode()
    {
        // Shifts y and z differently so that swapped components usually hash apart; equal vectors
        // always give equal hashes.
        return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2);
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ", " + z + ")";
    }
}
