/*
 * Fits a vertical wall quad at the left road edge of a segment, spanning from this segment's
 * screen Y to a neighbour segment's.
 */
namespace WELLEVIO
{
    public class WallSegment : RaceSegment
    {
        public WallSegment(TextureRegion2D texture) : base(texture)
        {
        }

        public void Update(RaceSegment segment, int wallNumber)
        {
            float p0x = Point0.Screen.X;
            float p0y = Point0.Screen.Y;
            // Z is the unscaled half-width, so the left edge is x - Z.
            float p0s = Point0.Screen.Z;
            float p1x = Point1.Screen.X;
            float p1y = Point1.Screen.Y;
            float p1s = Point1.Screen.Z;
            float p0yn = segment.Point0.Screen.Y;
            float p1yn = segment.Point1.Screen.Y;

            // Every corner uses x - s, so only the vertical orientation differs: wall 0 puts the
            // bottom at this segment's Y and the top at the neighbour's, and any other number
            // swaps them.
            if (wallNumber == 0)
            {
                View.bottomLeft.X = p1x - p1s;
                View.bottomLeft.Y = p1y;
                View.bottomRight.X = p0x - p0s;
                View.bottomRight.Y = p0y;
                View.topRight.X = p0x - p0s;
                View.topRight.Y = p0yn;
                View.topLeft.X = p1x - p1s;
                View.topLeft.Y = p1yn;
            }
            else
            {
                View.topLeft.X = p1x - p1s;
                View.topLeft.Y = p1y;
                View.topRight.X = p0x - p0s;
                View.topRight.Y = p0y;
                View.bottomRight.X = p0x - p0s;
                View.bottomRight.Y = p0yn;
                View.bottomLeft.X = p1x - p1s;
                View.bottomLeft.Y = p1yn;
            }
        }
    }
}
