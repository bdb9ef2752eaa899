/*
 * A Sprite that exposes four public corner positions and whose Draw passes itself straight to the
 * renderer. Its constructors run the Sprite base constructor, then repeat the projection effect
 * setup when texture correction is enabled.
 */
using WELLEVIO.Rendering;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WELLEVIO
{
    public class Quad : Sprite
    {
        // Quad vertex info
        public Vector2 topLeft, topRight, bottomLeft, bottomRight;

        public Quad(Texture2D texture) : base(texture)
        {
            if (Utils.TextureCorrection)
            {
                Material.effect = Game.Instance.Assets.ProjectionEffect;
                // Maps x from 0 to the virtual width, and y from 0 at the top to the virtual
                // height at the bottom, so positions are in virtual screen pixels.
                Material.effect.Parameters["MatrixTransform"].SetValue(Matrix.CreateOrthographicOffCenter(0, Game.Instance.VirtualScreenDimensions.Width, Game.Instance.VirtualScreenDimensions.Height, 0, 1f, 0));
            }
        }

        public Quad(TextureRegion2D region) : base(region)
        {
            if (Utils.TextureCorrection)
            {
                Material.effect = Game.Instance.Assets.ProjectionEffect;
                Material.effect.Parameters["MatrixTransform"].SetValue(Matrix.CreateOrthographicOffCenter(0, Game.Instance.VirtualScreenDimensions.Width, Game.Instance.VirtualScreenDimensions.Height, 0, 1f, 0));
            }
        }

        /// <summary>
        /// Unlike Sprite.Draw, this does not call CalculateVertices before rendering.
        /// </summary>
        public override void Draw(Renderer renderer)
        {
            renderer.Render(this);
        }
    }
}
