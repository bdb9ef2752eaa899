/*
 * Fits a sloped side face between this segment and a neighbouring one, taking X from this
 * segment's points and the far edge's Y from the neighbour's screen Y.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class SlopeSegment : RaceSegment
    {
        /// <summary>
        /// -1 selects the first layout, and any other value takes the second.
        /// </summary>
        public int Dir = -1;

        public SlopeSegment(TextureRegion2D texture) : base(texture)
        {

        }

        public void Update(RaceSegment segment)
        {
            float p0x = Point0.Screen.X;
            float p0y = Point0.Screen.Y;
            float p0s = Point0.Screen.Z;
            float p1x = Point1.Screen.X;
            float p1y = Point1.Screen.Y;
            float p1s = Point1.Screen.Z;
            float p0yn = segment.Point0.Screen.Y;
            float p1yn = segment.Point1.Screen.Y;

            View.topLeft.X = p1x - p1s;
            View.topLeft.Y = p1y;
            View.topRight.X = p0x - p0s;
            View.topRight.Y = p0y;
            View.bottomRight.X = p0x - p0s;
            View.bottomRight.Y = p0yn;
            View.bottomLeft.X = p1x - p1s;
            View.bottomLeft.Y = p1yn;

            if (Dir == -1)
            {
                // Bottom corners sit at this segment's Y, half a width right of centre (x + s/2);
                // top corners sit at the left edge (x - s) on the neighbour's Y. E.g. x 400 and s
                // 100 give bottom 450 and top 300.
                View.bottomLeft.X = p1x + p1s * 0.5f;
                View.bottomLeft.Y = p1y;
                View.bottomRight.X = p0x + p0s * 0.5f;
                View.bottomRight.Y = p0y;
                View.topRight.X = p0x - p0s;
                View.topRight.Y = p0yn;
                View.topLeft.X = p1x - p1s;
                View.topLeft.Y = p1yn;
            }
            else
            {
                // Mirror case: top corners at x - s/2 on this segment's Y, bottom corners at the
                // right edge x + s on the neighbour's Y.
                View.topLeft.X = p1x - p1s * 0.5f;
                View.topLeft.Y = p1y;
                View.topRight.X = p0x - p0s * 0.5f;
                View.topRight.Y = p0y;
                View.bottomRight.X = p0x + p0s;
                View.bottomRight.Y = p0yn;
                View.bottomLeft.X = p1x + p1s;
                View.bottomLeft.Y = p1yn;
            }
        }
    }
}
