/*
 * Draws a wide overhead strip for one segment, with its top edge at Point0 and its bottom edge at
 * Point1, the reverse of the boost and ramp strips. Both Update overloads compute the same quad.
 */
namespace WELLEVIO
{
    public class RoofSegment : RaceSegment
    {
        public RoofSegment(TextureRegion2D texture) : base(texture)
        {

        }

        public override void Update()
        {
            float p0x = Point0.Screen.X;
            float p0y = Point0.Screen.Y;
            // The half-width is 2.6 times Z, so Z 100 spans x-260 to x+260.
            float p0s = Point0.Screen.Z * 2.6f;
            float p1x = Point1.Screen.X;
            float p1y = Point1.Screen.Y;
            float p1s = Point1.Screen.Z * 2.6f;

            View.topLeft.X = p0x - p0s;
            View.topLeft.Y = p0y;

            View.topRight.X = p0x + p0s;
            View.topRight.Y = p0y;

            View.bottomLeft.X = p1x - p1s;
            View.bottomLeft.Y = p1y;

            View.bottomRight.X = p1x + p1s;
            View.bottomRight.Y = p1y;
        }

        /// <summary>
        /// The given segment is not read.
        /// </summary>
        public override void Update(RaceSegment segment)
        {
            float p0x = Point0.Screen.X;
            float p0y = Point0.Screen.Y;
            float p0s = Point0.Screen.Z * 2.6f;
            float p1x = Point1.Screen.X;
            float p1y = Point1.Screen.Y;
            float p1s = Point1.Screen.Z * 2.6f;

            View.topLeft.X = p0x - p0s;
            View.topLeft.Y = p0y;

            View.topRight.X = p0x + p0s;
            View.topRight.Y = p0y;

            View.bottomLeft.X = p1x - p1s;
            View.bottomLeft.Y = p1y;

            View.bottomRight.X = p1x + p1s;
            View.bottomRight.Y = p1y;
        }
    }
}
