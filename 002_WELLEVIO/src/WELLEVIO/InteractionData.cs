/*
 * Carries one pointer event's data to handlers such as Button's: global and local positions,
 * pointer id, previous-frame over and down flags, and the current target node.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class InteractionData
    {
        public Vector2 Global { get; set; }
        public Vector2 Local { get; set; }
        public int PointerId { get; set; }
        public bool OverLastFrame { get; set; }
        public bool DownLastFrame { get; set; }
        public bool WasEverDown { get; set; }
        public Node CurrentTarget { get; set; }
    }
}
