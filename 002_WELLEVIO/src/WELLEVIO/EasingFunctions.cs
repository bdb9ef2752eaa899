/*
 * Each curve is a stateless function of progress: Out curves mirror In as 1 - In(1 - v), and InOut
 * curves run the In shape over the first half and its mirror over the second, meeting at 0.5.
 */
using System;

namespace WELLEVIO
{
    /// <summary>
    /// Easing curves for Tween.Easing: each maps progress 0..1 to eased progress, 0 to 0 and 1 to 1.
    /// </summary>
    public static class EasingFunctions
    {
        /// <summary>
        /// Sets how far the Back curves overshoot: BackIn(0.2) = 0.04 × (2.70158 × 0.2 − 1.70158) ≈
        /// −0.046, a dip below zero before rising.
        /// </summary>
        private const float Back = 1.70158f;

        public static float QuadraticIn(float v) { return v * v; }
        public static float QuadraticOut(float v) { return v * (2 - v); }
        public static float QuadraticInOut(float v) { return v < 0.5f ? 2 * v * v : 1 - 2 * (1 - v) * (1 - v); }

        public static float CubicIn(float v) { return v * v * v; }
        public static float CubicOut(float v) { return 1 - CubicIn(1 - v); }
        public static float CubicInOut(float v) { return v < 0.5f ? 4 * v * v * v : 1 - 4 * (1 - v) * (1 - v) * (1 - v); }

        public static float BackIn(float v) { return v * v * ((Back + 1) * v - Back); }
        public static float BackOut(float v) { return 1 - BackIn(1 - v); }
        public static float BackInOut(float v) { return v < 0.5f ? BackIn(2 * v) * 0.5f : 1 - BackIn(2 - 2 * v) * 0.5f; }

        public static float ElasticOut(float v)
        {
            // At v = 1 the formula gives about 1.0005 rather than 1, so both ends are returned
            // exactly.
            if (v == 0 || v == 1)
                return v;
            return (float)(Math.Pow(2, -10 * v) * Math.Sin((v - 0.075f) * (2 * Math.PI) / 0.3f) + 1);
        }
    }
}
