/*
 * Holds the camera's position, height, zoom, boost and field of view. Setting FOV also recomputes
 * Depth, so Depth is only valid after FOV has been set at least once.
 */
using System;

namespace WELLEVIO
{
    using Microsoft.Xna.Framework;

    public class RaceCamera
    {
        public Vector3 Position;

        float fov;

        public float Depth { get; set; }

        public float Zoom { get; set; }

        public float MinZoom { get; set; } = 100;

        public float Height = 300;

        public float Boost { get; set; }

        public float FOV
        {
            get
            {
                return fov;
            }
            set
            {
                fov = value;
                // Depth is the projection distance 1/tan(fov/2). For FOV 100, tan(50°) is about
                // 1.192, so Depth is about 0.839; a wider field of view gives a smaller Depth.
                Depth = (float)(1 / Math.Tan(MathHelper.ToRadians(fov * 0.5f)));
            }
        }

        public float X
        {
            get { return Position.X; }
            set { Position.X = value; }
        }

        public float Y
        {
            get { return Position.Y; }
            set { Position.Y = value; }
        }

        public float Z
        {
            get { return Position.Z; }
            set { Position.Z = value; }
        }

        public RaceCamera()
        {
            // This goes through the property so that Depth gets computed; setting the fov field
            // directly would leave Depth at zero.
            FOV = 100;
            // MinZoom's initializer has already run by this point, so Zoom starts at 100.
            Zoom = MinZoom;
        }
    }
}
