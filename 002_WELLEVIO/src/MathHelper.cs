using System;
using System.Runtime.CompilerServices;

public class MathHelper
{
    /// <summary>
    /// Tolerance value for near-zero comparisons.
    /// </summary>
    public const float IsZero = 0.0001f;
    public const float PI = 3.1415926535897931f;
    public const float RadToDeg = 57.295776f;
    public const float DegToRad = 0.017453292f;

    public MathHelper()
    {
    }

    /// <summary>
    /// Round up if val is above 0.5, round down if below
    /// </summary>
    /// <param name="val">Float to be rounded.</param>
    public static int Round(float val)
    {
        // Rounds half away from zero: 2.5 gives 3 and -2.5 gives -3, since the cast truncates
        // toward zero.
        return (int)(val + ((val >= 0) ? 0.5f : -0.5f));
    }
    /// <summary>
    /// Clamps a value
    /// </summary>
    /// <param name="_t">Value.</param>
    /// <param name="_min">Minimum Value.</param>
    /// <param name="_max">Maximum Value.</param>
    /// <returns>Clamped value of the input.</returns>
    public static float Clamp(float _t, float _min, float _max)
    {
        // If _min is greater than _max, the _max check wins for large values.
        if (_t > _max)
            return _max;
        else if (_t < _min)
            return _min;
        return _t;
    }

    /// <summary>
    /// Linearly interpolates the float.
    /// </summary>
    /// <returns>Linear Interpolation with the given interpolant.</returns>
    /// <param name="from">From value.</param>
    /// <param name="to">To value.</param>
    /// <param name="interpolant">Interpolant.</param>
    public static float LerpFloat(float from, float to, float interpolant)
    {
        // The interpolant is clamped, so results never pass either endpoint.
        return from + (to - from) * Clamp(interpolant, 0.0f, 1.0f);
    }

    /// <summary>
    /// Linearly interpolates specified from and to value with the interpolant provided.
    /// </summary>
    /// <returns>Linear Interpolation with given interpolant.</returns>
    /// <param name="from">From value.</param>
    /// <param name="to">To value.</param>
    /// <param name="interpolant">Interpolant.</param>
    public static float Lerp(float from, float to, float interpolant)
    {
        return from + (to - from) * Clamp(interpolant, 0.0f, 1.0f);
    }

    /// <summary>
    /// Linearly interpolates specified from and to value with the interpolant provided.
    /// </summary>
    /// <returns>Linear Interpolation with given interpolant.</returns>
    /// <param name="from">From value.</param>
    /// <param name="to">To value.</param>
    /// <param name="interpolant">Interpolant.</param>
    public static Vector2 Lerp(Vector2 from, Vector2 to, float interpolant)
    {
        return  from + (to - from) * Clamp(interpolant, 0.0f, 1.0f); ;
    }

    /// <summary>
    /// Linearly interpolates specified from and to value with the interpolant provided.
    /// </summary>
    /// <returns>Linear Interpolation with given interpolant.</returns>
    /// <param name="from">From value.</param>
    /// <param name="to">To value.</param>
    /// <param name="interpolant">Interpolant.</param>
    public static Vector3 Lerp(Vector3 from, Vector3 to, float interpolant)
    {
        return  from + (to - from) * Clamp(interpolant, 0.0f, 1.0f);
    }

    /// <summary>
    /// Linearly interpolates specified from and to value with the interpolant provided.
    /// </summary>
    /// <returns>Linear Interpolation with given interpolant.</returns>
    /// <param name="from">From value.</param>
    /// <param name="to">To value.</param>
    /// <param name="interpolant">Interpolant.</param>
    public static Vector4 Lerp(Vector4 from, Vector4 to, float interpolant)
    {
        return from + (to - from) * Clamp(interpolant, 0.0f, 1.0f);
    }

    /// <summary>
    /// A lerp function that operates on integers.
    /// </summary>
    /// <returns>The int.</returns>
    /// <param name="a">The start value.</param>
    /// <param name="b">The end value.</param>
    /// <param name="t">The T value.</param>
    public static int LerpInt(int a, int b, float t)
    {
        // Unlike the other lerps, t is not clamped, so t = 2 with a = 0, b = 10 gives 20.
        return a + Round((b - a) * t);
    }

    public static float Abs(float v)
    {
        return v < 0 ? -v : v;
    }

    /// <summary>
    /// Interpolates along a wrapping range from _min to _max, taking the shorter way round; with
    /// 0..360, a = 350, b = 10, t = 0.5 the result is 0.
    /// </summary>
    public static float LoopedLerp(float _a, float _b, float _min, float _max, float _t)
    {
        // If min is bigger than max, invert
        if (_min > _max)
        {
            float temp = _max;
            _max = _min;
            _min = temp;
        }
        float diff = _max - _min;
        // C# % keeps the sign of the dividend, so inputs below _min stay below _min here.
        _a = _min + (_a - _min) % diff;
        _b = _min + (_b - _min) % diff;
        // If the look direction is less than half, means that lerp in that direction.
        if (Abs(_b - _a) < diff / 2.0f)
        {
            return Lerp(_a, _b, _t);
        }
        else
        {
            // Else look in the other direction, and return lerped angle
            if (_a < _b)
            {
                _a += diff;
            }
            else
                _b += diff;
            float result = Lerp(_a, _b, _t);
            // Folds the result back into the range after the shift above.
            result = _min + (result - _min) % diff;
            return result;
        }
    }

    /// <summary>
    /// Get the angle between two vectors. This returns it in radians.
    /// </summary>
    /// <param name="a">First Vector.</param>
    /// <param name="b">Second Vector.</param>
    public static float Angle(Vector2 a, Vector2 b)
    {
        // b rotated 90 degrees counterclockwise; the sign of its dot product with a picks the sign
        // of the angle.
        Vector2 orthog = new Vector2(-b.y, b.x);
        if (orthog.DotProduct(a) > 0)
        {
            // Gives NaN when either vector has zero magnitude.
            return (float)Math.Acos(a.DotProduct(b) / (a.GetMagnitude() * b.GetMagnitude()));
        }
        else
        {
            // Parallel vectors take this branch, so equal directions give -0.
            return -(float)Math.Acos(a.DotProduct(b) / (a.GetMagnitude() * b.GetMagnitude()));
        }
    }

    /// <summary>
    /// Get the angle between two vectors. This returns it in radians.
    /// </summary>
    /// <param name="a">First Vector.</param>
    /// <param name="b">Second Vector.</param>
    public static float Angle(Vector3 a, Vector3 b)
    {
        // Ignores z; only the xy projection is compared.
        return Angle(new Vector2(a), new Vector2(b));
    }

    /// <summary>
    /// Get the angle between two vectors. This returns it in degress.
    /// </summary>
    /// <param name="a">First Vector.</param>
    /// <param name="b">Second Vector.</param>
    public static float AngleDeg(Vector2 a, Vector2 b)
    {
        return Angle(a, b) * RadToDeg;
    }

    /// <summary>
    /// Get the angle between two vectors. This returns it in degress.
    /// </summary>
    /// <param name="a">First Vector.</param>
    /// <param name="b">Second Vector.</param>
    public static float AngleDeg(Vector3 a, Vector3 b)
    {
        return Angle(a, b) * RadToDeg;
    }

    /// <summary>
    /// Returns the difference between two values (degreesm) that are in the range 0-360.
    /// </summary>
    /// <returns>The unsigned difference.</returns>
    /// <param name="a">The first value.</param>
    /// <param name="b">The second value.</param>
    public static float DegUnsignedDiff(float a, float b)
    {
        // Result of % is in 0..360, and values above 180 are folded to the short way: 350 vs 10
        // gives 20.
        float diff = Math.Abs(b - a) % 360;
        return diff > 180 ? 360 - diff : diff;
    }
}
