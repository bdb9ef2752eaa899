/*
 * A road segment that also draws rows of edge quads on each side. After the base Update places the
 * road quad, each left edge quad is attached to the left side of the quad before it, starting from
 * the road itself. Right edges are attached the same way on the right. Each edge's width is the
 * projected half-width times 2 × scaleFactor, and neighbouring quads overlap by one unit.
 */
namespace WELLEVIO
{
    public class RaceRoadSegment : RaceSegment
    {
        public readonly Quad[] leftEdges;

        public readonly Quad[] rightEdges;

        public WallSegment[] walls;

        public SlopeSegment[] slopes;

        public BoostSegment boostSegment;

        public RoofSegment Roof { get; set; }

        public TunnelEntranceSegment TunnelEntrance { get; set; }

        /// <summary>
        /// These defaults are replaced by the constructor arguments; overlap keeps its value of 1.
        /// </summary>
        readonly int scaleFactor = 2;

        readonly int overlap = 1;

        public RaceRoadSegment(TextureRegion2D texture, TextureRegion2D edgeTexture, int edgeCount = 1, int _scaleFactor = 2) : base(texture)
        {
            scaleFactor = _scaleFactor;
            leftEdges = new Quad[edgeCount];
            rightEdges = new Quad[edgeCount];

            for (int i = 0; i < edgeCount; i++)
            {
                leftEdges[i] = new Quad(edgeTexture);
                AddChild(leftEdges[i]);
            }

            for (int i = 0; i < edgeCount; i++ )
            {
                rightEdges[i] = new Quad(edgeTexture);
                AddChild(rightEdges[i]);
            }

            AddChild(View);
        }

        public override void Update()
        {
            base.Update();

            // Screen.Z holds the projected half-width at each end of the segment.
            float w0 = Point0.Screen.Z;
            float w1 = Point1.Screen.Z;

            //update edges
            Quad prevRegion = View;

            for (int i = 0; i < leftEdges.Length; ++i)
            {
                Quad quad = leftEdges[i];

                // Places this edge one unit inside the quad to its right, so the two overlap
                // rather than leave a gap.
                quad.topRight.X = prevRegion.topLeft.X + overlap;
                quad.topRight.Y = prevRegion.topLeft.Y;

                quad.bottomRight.X = prevRegion.bottomLeft.X + overlap;
                quad.bottomRight.Y = prevRegion.bottomLeft.Y;

                // With w1 = 50 and scaleFactor 2, each edge is 200 wide at the top, twice the
                // road's width of 100 there. The top uses w1 and the bottom uses w0, so edges
                // taper with distance.
                quad.topLeft.X = quad.topRight.X - w1 * 2 * scaleFactor;
                quad.topLeft.Y = quad.topRight.Y;

                quad.bottomLeft.X = quad.bottomRight.X - w0 * 2 * scaleFactor;
                quad.bottomLeft.Y = quad.bottomRight.Y;

                prevRegion = quad;
            }

            prevRegion = View;

            for (int i = 0; i < rightEdges.Length; ++i)
            {
                Quad quad = rightEdges[i];

                // The mirror of the left side: this edge starts one unit inside the quad to its
                // left and extends outward.
                quad.topLeft.X = prevRegion.topRight.X - overlap;
                quad.topLeft.Y = prevRegion.topRight.Y;

                quad.bottomLeft.X = prevRegion.bottomRight.X - overlap;
                quad.bottomLeft.Y = prevRegion.bottomRight.Y;

                quad.topRight.X = quad.topLeft.X + w1 * 2 * scaleFactor;
                quad.topRight.Y = quad.topLeft.Y;

                quad.bottomRight.X = quad.bottomLeft.X + w0 * 2 * scaleFactor;
                quad.bottomRight.Y = quad.bottomLeft.Y;

                prevRegion = quad;
            }
        }
    }
}
