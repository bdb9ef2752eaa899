/*
 * Draws the quad for a tunnel entrance segment; both Update overloads compute the same corners,
 * and the segment argument is unused.
 */
namespace WELLEVIO
{
    public class TunnelEntranceSegment : RaceSegment
    {
        public TunnelEntranceSegment(TextureRegion2D texture) : base(texture)
        {

        }

        public override void Update()
        {
            float p0x = Point0.Screen.X;
            float p0y = Point0.Screen.Y;
            // Screen.Z is used directly as the half-width, with no scale factor.
            float p0s = Point0.Screen.Z;
            float p1x = Point1.Screen.X;
            float p1y = Point1.Screen.Y;
            float p1s = Point1.Screen.Z;

            // The corners mix the two points: left corners take Point1's Y and right corners
            // Point0's Y, while bottom X uses Point0's half-width and top X uses Point1's.
            View.bottomLeft.X = p0x - p0s;
            View.bottomLeft.Y = p1y;
            View.bottomRight.X = p0x + p0s;
            View.bottomRight.Y = p0y;
            View.topRight.X = p1x + p1s;
            View.topRight.Y = p0y;
            View.topLeft.X = p1x - p1s;
            View.topLeft.Y = p1y;
        }

        public override void Update(RaceSegment segment)
        {
            float p0x = Point0.Screen.X;
            float p0y = Point0.Screen.Y;
            float p0s = Point0.Screen.Z;
            float p1x = Point1.Screen.X;
            float p1y = Point1.Screen.Y;
            float p1s = Point1.Screen.Z;

            View.bottomLeft.X = p0x - p0s;
            View.bottomLeft.Y = p1y;
            View.bottomRight.X = p0x + p0s;
            View.bottomRight.Y = p0y;
            View.topRight.X = p1x + p1s;
            View.topRight.Y = p0y;
            View.topLeft.X = p1x - p1s;
            View.topLeft.Y = p1y;
        }
    }
}
