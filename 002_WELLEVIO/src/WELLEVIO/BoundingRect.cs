using System;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    /// <summary>
    /// Axis-aligned box grown point by point; an empty box has zero size.
    /// </summary>
    public class BoundingRect
    {
        public Vector2 Min;
        public Vector2 Max;
        public bool IsEmpty { get; private set; } = true;

        public float Width { get { return IsEmpty ? 0 : Max.X - Min.X; } }
        public float Height { get { return IsEmpty ? 0 : Max.Y - Min.Y; } }

        public void AddPoint(Vector2 p)
        {
            if (IsEmpty)
            {
                Min = p;
                Max = p;
                IsEmpty = false;
                return;
            }
            Min = Vector2.Min(Min, p);
            Max = Vector2.Max(Max, p);
        }

        public void Reset()
        {
            IsEmpty = true;
        }

        /// <summary>
        /// The smallest whole-pixel rectangle that holds the box.
        /// </summary>
        public Rectangle ToRectangle()
        {
            if (IsEmpty)
                return Rectangle.Empty;
            int left = (int)Math.Floor(Min.X);
            int top = (int)Math.Floor(Min.Y);
            return new Rectangle(left, top, (int)Math.Ceiling(Max.X) - left, (int)Math.Ceiling(Max.Y) - top);
        }
    }
}
