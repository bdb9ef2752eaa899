/*
 * The base track segment. It holds RacePoints for the near end (Point0) and far end (Point1), a
 * curve value, lists of the entities present and of those that collide, and a quad View stretched
 * between the two projected points. Both Update overloads build the same trapezoid from the
 * points' screen positions.
 */
namespace WELLEVIO
{
    using System.Collections.Generic;

    public class RaceSegment : Container
    {
        public int Index;
        public RacePoint Point0 = new RacePoint();
        public RacePoint Point1 = new RacePoint();
        public float Curve;

        public List<RaceEntity> Entities = new List<RaceEntity>();
        public List<RaceEntity> Collidables = new List<RaceEntity>();

        public bool Looped;
        public int SortDepth;

        public Quad View;

        public RampSegment Ramp;

        public RaceSegment(TextureRegion2D texture)
        {
            View = new Quad(texture);
            AddChild(View);
        }

        public virtual void Update()
        {
            // Point0 becomes the bottom edge and Point1 the top edge, with Screen.Z used as the
            // half-width. For example, x0 = 400 and w0 = 300 give a bottom edge from 100 to 700.
            float x0 = Point0.Screen.X;
            float y0 = Point0.Screen.Y;
            float w0 = Point0.Screen.Z;

            float x1 = Point1.Screen.X;
            float y1 = Point1.Screen.Y;
            float w1 = Point1.Screen.Z;

            View.bottomLeft.X = x0 - w0;
            View.bottomLeft.Y = y0;

            View.bottomRight.X = x0 + w0;
            View.bottomRight.Y = y0;

            View.topLeft.X = x1 - w1;
            View.topLeft.Y = y1;

            View.topRight.X = x1 + w1;
            View.topRight.Y = y1;
        }

        public virtual void Update(RaceSegment segment)
        {
            float x0 = Point0.Screen.X;
            float y0 = Point0.Screen.Y;
            float w0 = Point0.Screen.Z;

            float x1 = Point1.Screen.X;
            float y1 = Point1.Screen.Y;
            float w1 = Point1.Screen.Z;
            
            View.bottomLeft.X = x0 - w0;
            View.bottomLeft.Y = y0;

            View.bottomRight.X = x0 + w0;
            View.bottomRight.Y = y0;

            View.topLeft.X = x1 - w1;
            View.topLeft.Y = y1;

            View.topRight.X = x1 + w1;
            View.topRight.Y = y1;
        }
    }
}
