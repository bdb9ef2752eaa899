using Microsoft.Xna.Framework.Graphics;

namespace WELLEVIO.Rendering
{
    /// <summary>
    /// How a Drawable is drawn: its effect (null: the Renderer's plain textured effect), blend state
    /// and depth-stencil state.
    /// </summary>
    public class Material
    {
        /// <summary>
        /// A mask writes 1 into the stencil wherever it draws a visible texel...
        /// </summary>
        public static DepthStencilState alphaMaskWrite = new DepthStencilState
        {
            DepthBufferEnable = false,
            StencilEnable = true,
            StencilFunction = CompareFunction.Always,
            StencilPass = StencilOperation.Replace,
            ReferenceStencil = 1
        };

        /// <summary>
        /// ...and the masked drawable draws only where the stencil holds 1.
        /// </summary>
        public static DepthStencilState alphaMaskRead = new DepthStencilState
        {
            DepthBufferEnable = false,
            StencilEnable = true,
            StencilFunction = CompareFunction.Equal,
            StencilPass = StencilOperation.Keep,
            ReferenceStencil = 1
        };

        public Effect effect;
        public BlendState blendState = BlendState.AlphaBlend;
        public DepthStencilState depthStencilState = DepthStencilState.None;

        public Material()
        {
        }

        public Material(Effect e)
        {
            effect = e;
        }
    }
}
