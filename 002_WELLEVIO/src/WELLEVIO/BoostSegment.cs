/*
 * Draws an animated strip along one road segment: Update stretches the quad between the two
 * projected segment points, and UpdateAnimation steps through the texture frames on a countdown.
 * Callers drive the two separately each frame.
 */
namespace WELLEVIO
{
	public class BoostSegment : RaceSegment
    {
        float time;
        int textureIndex;
        readonly TextureRegion2D[] textures;
        public readonly float widthScale;

        float speed = 0.22f;

        /// <summary>
        /// textures needs at least one entry, because the first one is the starting frame.
        /// </summary>
        public BoostSegment(TextureRegion2D[] textures, float widthScale = 0.25f) : base(textures[0])
        {
            this.textures = textures;
            time = speed;
            this.widthScale = widthScale;
        }

        public override void Update()
        {
            float p0x = Point0.Screen.X;
            float p0y = Point0.Screen.Y;
            // Z times widthScale is the half-width: Z 200 with scale 0.25 spans x-50 to x+50.
            float p0s = Point0.Screen.Z * widthScale;
            float p1x = Point1.Screen.X;
            float p1y = Point1.Screen.Y;
            float p1s = Point1.Screen.Z * widthScale;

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
                // The old index is compared, so with 3 textures the frames go 0, 1, 2, 0.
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
