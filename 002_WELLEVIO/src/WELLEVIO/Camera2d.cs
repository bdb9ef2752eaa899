/*
 * Tracks a 2D camera position from a target point and moves registered layer containers opposite
 * to it, each scaled by its own parallax factor. SetTarget only stores the goal; Update copies it
 * into position times the camera parallax, clamps it to the bounds and then positions and scales
 * every layer, so changes show only after Update runs.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class Camera2d
    {
        public Point focus;
        /// <summary>
        /// offset is added to every layer position in Update.
        /// </summary>
        public Point offset;
        public Point position;
        public Point target;

        private float zoom = 1.0f;
        /// <summary>
        /// The sentinel edges int.MinValue and int.MaxValue disable clamping on that side, so the
        /// default bounds clamp nothing. Width and Height are used as the maximum X and Y, not as
        /// sizes.
        /// </summary>
        private Rectangle bounds = new Rectangle(int.MinValue, int.MinValue, int.MaxValue, int.MaxValue);
        private List<Camera2dLayer> layers = new List<Camera2dLayer>();
        private Vector2 parallax = new Vector2(1.0f, 1.0f);

        public Camera2d(Point focus, Point offset)
        {
            this.focus = focus;
            this.offset = offset;
        }

        public Camera2d()
        {
            this.focus = new Point();
            this.offset = new Point(1, 1);
        }

        public void Destroy()
        {
            RemoveAllLayers();
        }

        public void Update()
        {
            var target = this.target;

            // Example: target (101, 50) with parallax (1,1) gives position (101, 50); the int cast
            // truncates fractional products toward zero.
            position.X = (int)(target.X * parallax.X);
            position.Y = (int)(target.Y * parallax.Y);

            ClampToBounds();

            for (var i = 0; i < layers.Count; ++i)
            {
                var layer = layers[i];
                // Each layer moves opposite to the camera by its parallax: offset 1, position.X
                // 100 and layer parallax 0.5 give X = 1 − 50 = −49, while parallax 0 pins the
                // layer at the offset.
                layer.view.SetPosition(offset.X + position.X * -layer.parallax.X, offset.Y + position.Y * -layer.parallax.Y);
                layer.view.SetScale(zoom);
            }
        }

        public Camera2dLayer AddLayer(Camera2dLayer layer)
        {
            layers.Add(layer);

            return layer;
        }

        /// <summary>
        /// Returns the layer whether or not it was registered, so the result does not show whether
        /// anything was removed.
        /// </summary>
        public Camera2dLayer RemoveLayer(Camera2dLayer layer)
        {
            if (layers.Contains(layer))
            {
                layers.Remove(layer);
            }

            return layer;
        }

        public void RemoveAllLayers()
        {
            layers.Clear();
        }

        public void SetTarget(Point target)
        {
            this.target = target;
        }

        private void ClampToBounds()
        {
            if (position.X < bounds.X && bounds.X != int.MinValue)
            {
                position.X = bounds.X;
            }
            else if (position.X > bounds.Width && bounds.Width != int.MaxValue)
            {
                position.X = bounds.Width;
            }

            if (position.Y < bounds.Y && bounds.Y != int.MinValue)
            {
                position.Y = bounds.Y;
            }
            else if (position.Y > bounds.Height && bounds.Height != int.MaxValue)
            {
                position.Y = bounds.Height;
            }
        }
    }
}
