using System;
using MonoGame.Extended;

namespace WELLEVIO
{
    /// <summary>
    /// A node that groups others; its size is that of its visible content, times its own scale.
    /// </summary>
    public class Container : Node
    {
        public float Width
        {
            get { return Math.Abs(_scale.X) * LocalContentBounds().Width; }
        }

        public float Height
        {
            get { return Math.Abs(_scale.Y) * LocalContentBounds().Height; }
        }

        BoundingRect LocalContentBounds()
        {
            BoundingRect rect = new BoundingRect();
            CollectBounds(rect, Matrix2D.Identity);
            return rect;
        }
    }
}
