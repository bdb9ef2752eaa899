/*
 * Draws a textured rectangle from a texture region and places its four corners from the world
 * matrix and anchor each time it is drawn. Width and Height read and write the scale, so the
 * region's pixel size maps to a displayed size. Mask pairs this sprite with another through
 * stencil states: the mask only writes the stencil, and this sprite only reads it.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using WELLEVIO.Rendering;

namespace WELLEVIO
{
    public class Sprite : Drawable
    {
        private Sprite _mask;
        public Sprite Mask
        {
            get
            {
                return _mask;
            }
            set
            {
                // Assigning a mask makes this sprite read and the mask write the alpha-mask
                // stencil. It also turns off the mask's color output, so the mask never shows on
                // screen. Clearing the mask replaces both materials with new ones, so earlier
                // material settings, such as the constructor's effect, are not kept.
                if (value != null)
                {
                    _mask = value;
                    Material.depthStencilState = Material.alphaMaskRead;
                    _mask.Material.depthStencilState = Material.alphaMaskWrite;
                    _mask.Material.blendState = new BlendState()
                    {
                        ColorWriteChannels = ColorWriteChannels.None
                    };
                }
                else { Material = new Material(); if (_mask != null) _mask.Material = new Material();  _mask = null; }
            }
        }

        public float Width
        {
            get
            {
                // Truncated to whole pixels; a scale of -1.5 on a 20-pixel region gives 30.
                return (int)(Math.Abs(_scale.X) * TextureRegion.Size.X);
            }
            set
            {
                // Keeps the current flip direction: with a scale of -2 on a 20-pixel region,
                // setting 30 gives -1.5. A zero scale counts as positive.
                var scaleX = Math.Sign(_scale.X);
                scaleX = scaleX == 0 ? 1 : scaleX;
                float sign = (int)scaleX;
                _scale.X = sign * value / TextureRegion.Size.X;
            }
        }

        public float Height
        {
            get
            {
                return (int)(Math.Abs(_scale.Y) * TextureRegion.Size.Y);
            }
            set
            {
                var scaleY = Math.Sign(_scale.Y);
                scaleY = scaleY == 0 ? 1 : scaleY;
                float sign = (int)scaleY;
                _scale.Y = sign * value / TextureRegion.Size.Y;
            }
        }

        /// <summary>
        /// Create a new sprite from a @Texture2D
        /// </summary>
        /// <param name="texture"></param>
        public Sprite(Texture2D texture)
        {
            TextureRegion = new TextureRegion2D(texture);
            if (Utils.TextureCorrection)
            {
                Material.effect = Game.Instance.Assets.ProjectionEffect;
                Material.effect.Parameters["MatrixTransform"].SetValue(Matrix.CreateOrthographicOffCenter(0, Game.Instance.VirtualScreenDimensions.Width, Game.Instance.VirtualScreenDimensions.Height, 0, 1f, 0));
            }
        }

        /// <summary>
        /// Create a new sprite from a @TextureRegion2D
        /// </summary>
        /// <param name="region"></param>
        public Sprite(TextureRegion2D region)
        {
            TextureRegion = region;
            if (Utils.TextureCorrection)
            {
                Material.effect = Game.Instance.Assets.ProjectionEffect;
                Material.effect.Parameters["MatrixTransform"].SetValue(Matrix.CreateOrthographicOffCenter(0, Game.Instance.VirtualScreenDimensions.Width, Game.Instance.VirtualScreenDimensions.Height, 0, 1f, 0));
            }
        }

        public override void Draw(Renderer renderer)
        {
            // Vertices are rebuilt from the current world matrix on every draw, before the
            // renderer reads them.
            this.CalculateVertices();
            renderer.Render(this);
        }


        public override void CalculateVertices()
        {

            float m11 = WorldMatrix.M11;
            float m12 = WorldMatrix.M12; 
            float m21 = WorldMatrix.M21; 
            float m22 = WorldMatrix.M22;
            float tx = WorldMatrix.M31; 
            float ty = WorldMatrix.M32;

            // The offsets put the anchor at the local origin: an anchor of 0.5 on a 20-wide region
            // gives w0 = -10 and w1 = 10.
            float w0 = -Anchor.X * TextureRegion.SourceRectangle.Width;
            float w1 = w0 + TextureRegion.SourceRectangle.Width;
            float h0 = -Anchor.Y * TextureRegion.SourceRectangle.Height;
            float h1 = h0 + TextureRegion.SourceRectangle.Height;


            // Each corner is transformed by the 2D part of the world matrix plus its translation,
            // then truncated to an int. The corners go top-left, top-right, bottom-right,
            // bottom-left.
            vertexData[0].X = (int)(m11 * w0 + m21 * h0 + tx);
            vertexData[0].Y = (int)(m22 * h0 + m12 * w0 + ty);

            vertexData[1].X = (int)(m11 * w1 + m21 * h0 + tx);
            vertexData[1].Y = (int)(m22 * h0 + m12 * w1 + ty);

            vertexData[2].X = (int)(m11 * w1 + m21 * h1 + tx);
            vertexData[2].Y = (int)(m22 * h1 + m12 * w1 + ty);

            vertexData[3].X = (int)(m11 * w0 + m21 * h1 + tx);
            vertexData[3].Y = (int)(m22 * h1 + m12 * w0 + ty);

            for (int i = 0; i < vertexData.Length; ++i)
            {
                // Bounds grows to include each transformed corner.
                Bounds.AddPoint(vertexData[i]);
            }
        }
    }
}
