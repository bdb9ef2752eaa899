/*
 * Draws an animated ramp strip on one road segment. Update fits the quad between the two projected
 * points using rampScale as the width factor, and UpdateAnimation cycles texture frames on a 0.1
 * countdown.
 */
namespace WELLEVIO
{
    public class RampSegment : RaceSegment
    {
        float time;
        int textureIndex;
        readonly TextureRegion2D[] textures;
        public readonly float rampScale;

        public int RampLength { get; set; }

        float speed = 0.1f;

        public RampSegment(TextureRegion2D[] textures, float timeOffset, float rampScale = 0.25f) : base(textures[0])
        {
            this.textures = textures;
            // timeOffset delays the first frame change: an offset of 0.05 means 0.15 must elapse,
            // so neighbouring ramps animate out of step.
            time = speed + timeOffset;
            this.rampScale = rampScale;
        }

        public override void Update()
        {
            float p0x = Point0.Screen.X;
            float p0y = Point0.Screen.Y;
            // Z times rampScale is the half-width; Z 100 at the default 0.25 spans x-25 to x+25.
            float p0s = Point0.Screen.Z * rampScale;
            float p1x = Point1.Screen.X;
            float p1y = Point1.Screen.Y;
            float p1s = Point1.Screen.Z * rampScale;

            View.bottomLeft.X = p0x - p0s;
            View.bottomLeft.Y = p0y;

            View.bottomRight.X = p0x + p0s;
            View.bottomRight.Y = p0y;

            View.topLeft.X = p1x - p1s;
            View.topLeft.Y = p1y;

            View.topRight.X = p1x + p1s;
            View.topRight.Y = p1y;
        }

        public void UpdateAnimation(float deltaTime)
        {
            if (time <= 0)
            {
                time = speed;
                // The old index is compared, so the frames wrap 0, 1, ..., last, 0.
                if (textureIndex++ >= textures.Length - 1)
                {
                    textureIndex = 0;
                }
                View.TextureRegion = textures[textureIndex];
            }
            else
            {
                time -= deltaTime;
            }
        }
    }
}
