/*
 * A road point holding its world position, its camera-space and screen-space positions, and a
 * screen scale.
 */
namespace WELLEVIO
{
    using Microsoft.Xna.Framework;

    public class RacePoint
    {
        public Vector3 World;

        public Vector3 Camera;
        public Vector3 Screen;
        public float ScreenScale = 1;

        public RacePoint()
        {
        }

        public RacePoint Clone()
        {
            // Only World and Camera are copied; the copy's Screen starts at zero and its
            // ScreenScale at 1.
            return new RacePoint{ 
                World = new Vector3(this.World.X, this.World.Y, this.World.Z),
                Camera = new Vector3(this.Camera.X, this.Camera.Y, this.Camera.Z)
            };
        }
    }
}
