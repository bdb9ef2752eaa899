/*
 * A sequential-layout pair of floats with fixed direction constants, length, dot product, in-place
 * normalising and component-wise arithmetic. Equality compares both components exactly, with no
 * tolerance.
 */
using System;
using System.Runtime.InteropServices;

/// <summary>
/// Plain 2D value passed to and from the engine by value, by ref and in arrays.
/// </summary>
[StructLayout(LayoutKind.Sequential)]
public struct Vector2
{
    public float x;
    public float y;

    /// <summary>
    /// These are static readonly fields, so calling Normalize or Zero on them mutates a temporary
    /// copy and never the constant itself.
    /// </summary>
    public static readonly Vector2 ZERO = new Vector2(0.0f, 0.0f);
    public static readonly Vector2 UP = new Vector2(0.0f, 1.0f);
    public static readonly Vector2 DOWN = new Vector2(0.0f, -1.0f);
    public static readonly Vector2 LEFT = new Vector2(-1.0f, 0.0f);
    public static readonly Vector2 RIGHT = new Vector2(1.0f, 0.0f);

    public Vector2(float _x, float _y)
    {
        x = _x;
        y = _y;
    }

    /// <summary>
    /// Drops z.
    /// </summary>
    public Vector2(Vector3 other)
    {
        x = other.x;
        y = other.y;
    }

    public float GetMagnitude()
    {
        return (float)Math.Sqrt(x * x + y * y);
    }

    public float GetSquaredMagnitude()
    {
        return x * x + y * y;
    }

    public float DotProduct(Vector2 other)
    {
        return x * other.x + y * other.y;
    }

    /// <summary>
    /// Normalises in place and returns the result; a zero vector stays zero.
    /// </summary>
    public Vector2 Normalize()
    {
        float mag = GetMagnitude();
        // The check skips the division for a zero vector, which would otherwise turn it into NaN.
        // For example, (3, 4) has magnitude 5 and becomes (0.6, 0.8).
        if (mag > 0.0f)
        {
            x /= mag;
            y /= mag;
        }
        // Returns a copy of the normalised value; the vector it was called on is changed too.
        return this;
    }

    public void Zero()
    {
        x = 0.0f;
        y = 0.0f;
    }

    public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
    public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
    public static Vector2 operator *(Vector2 a, float s) { return new Vector2(a.x * s, a.y * s); }
    /// <summary>
    /// Division by 0 raises no exception and follows IEEE rules, giving infinities or NaN.
    /// </summary>
    public static Vector2 operator /(Vector2 a, float s) { return new Vector2(a.x / s, a.y / s); }
    /// <summary>
    /// Exact comparison: a vector holding NaN is not equal even to itself.
    /// </summary>
    public static bool operator ==(Vector2 a, Vector2 b) { return a.x == b.x && a.y == b.y; }
    public static bool operator !=(Vector2 a, Vector2 b) { return !(a == b); }

    public override bool Equals(object obj)
    {
        return obj is Vector2 && this == (Vector2)obj;
    }

    public override int GetHashCode()
    {
        return x.GetHashCode() ^ (y.GetHashCode() << 2);
    }

    public override string ToString()
    {
        return "(" + x + ", " + y + ")";
    }
}
