/*
 * Pairs a container with the parallax factor Camera2d applies to it; the one-argument constructor
 * uses (0,0), keeping that layer fixed at the camera offset.
 */
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class Camera2dLayer
    {
        public Container view;
        public Vector2 parallax;

        public Camera2dLayer(Container view, Vector2 parallax)
        {
            this.view = view;
            this.parallax = parallax;
        }

        public Camera2dLayer(Container view)
        {
            this.view = view;
            this.parallax = new Vector2();
        }
    }
}
