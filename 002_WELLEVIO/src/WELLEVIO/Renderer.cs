using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using MonoGame.Extended;
using WELLEVIO.Core;
using WELLEVIO.Rendering;

namespace WELLEVIO
{
    /// <summary>
    /// Draws the display tree in order (children over their parent, later siblings over earlier ones).
    /// Render(node) walks a subtree: hidden nodes are skipped with their children, interactive nodes are
    /// numbered and registered with the InteractionManager, and each Drawable is asked to Draw, which
    /// calls Render(this) back to have its own quad or text drawn. Quads are batched while texture and
    /// material stay the same; text goes through the SpriteBatch.
    /// </summary>
    public class Renderer
    {
        const int MaxQuads = 2048;

        public InteractionManager InteractionManager { get; set; }

        readonly GraphicsDevice device;
        readonly SpriteBatch batch;
        readonly BasicEffect plainEffect;
        readonly Texture2D white;

        readonly VertexPositionColorTexture[] vertices = new VertexPositionColorTexture[MaxQuads * 4];
        readonly short[] indices = new short[MaxQuads * 6];
        readonly float[] spineVertices = new float[8];
        int quadCount;
        Texture2D batchTexture;
        Effect batchEffect;
        BlendState batchBlend;
        DepthStencilState batchDepthStencil;

        int displayCount;
        Drawable current;
        float currentAlpha;

        public Renderer(GraphicsDevice device, SpriteBatch batch)
        {
            this.device = device;
            this.batch = batch;
            plainEffect = new BasicEffect(device) { TextureEnabled = true, VertexColorEnabled = true };
            white = new Texture2D(device, 1, 1);
            white.SetData(new[] { Color.White });
            for (int i = 0; i < MaxQuads; i++)
            {
                indices[i * 6 + 0] = (short)(i * 4);
                indices[i * 6 + 1] = (short)(i * 4 + 1);
                indices[i * 6 + 2] = (short)(i * 4 + 2);
                indices[i * 6 + 3] = (short)(i * 4);
                indices[i * 6 + 4] = (short)(i * 4 + 2);
                indices[i * 6 + 5] = (short)(i * 4 + 3);
            }
        }

        /// <summary>
        /// Starts a frame: numbering restarts and positions map to the current target's pixels.
        /// </summary>
        public void BeginRender()
        {
            displayCount = 0;
            quadCount = 0;
            Viewport viewport = device.Viewport;
            plainEffect.Projection = Matrix.CreateOrthographicOffCenter(0, viewport.Width, viewport.Height, 0, 0, 1);
        }

        public void EndRender()
        {
            Flush();
        }

        public void Render(Node node)
        {
            if (current != null && node == current)
            {
                DrawCurrent();
                return;
            }
            float alpha = 1;
            for (Node p = node.parent; p != null; p = p.parent)
            {
                alpha *= p.Alpha;
            }
            Walk(node, alpha);
        }

        void Walk(Node node, float parentAlpha)
        {
            if (!node.Visible)
                return;

            if (!node.Renderable)
            {
                Register(node);
                return;
            }
            Enlist(node);
            float alpha = parentAlpha * node.Alpha;

            node.drawnWorldMatrix = node.WorldMatrix;
            try
            {
                Drawable drawable = node as Drawable;
                if (drawable != null)
                {
                    drawable.Bounds.Reset();
                    current = drawable;
                    currentAlpha = alpha;
                    drawable.Draw(this);
                    current = null;
                }
                for (int i = 0; i < node.Children.Count; i++)
                {
                    Walk(node.Children[i], alpha);
                }
            }
            finally
            {
                current = null;
                node.drawnWorldMatrix = null;
            }
        }

        /// <summary>
        /// Input registration for the visible interactive nodes of a subtree that is not drawn.
        /// </summary>
        void Register(Node node)
        {
            if (!node.Visible)
                return;
            Enlist(node);
            for (int i = 0; i < node.Children.Count; i++)
            {
                Register(node.Children[i]);
            }
        }

        /// <summary>
        /// Numbers an interactive node in drawing order and hands it to the InteractionManager.
        /// </summary>
        void Enlist(Node node)
        {
            if (node.Interactive && InteractionManager != null)
            {
                node.DisplayID = ++displayCount;
                InteractionManager.Add(node);
            }
        }

        void DrawCurrent()
        {
            Drawable d = current;
            Text text = d as Text;
            if (text != null)
            {
                DrawText(text);
                return;
            }
            Spine spine = d as Spine;
            if (spine != null)
            {
                DrawSpine(spine);
                return;
            }

            Quad quad = d as Quad;
            if (quad != null)
            {
                Matrix2D world = quad.WorldMatrix;
                d.vertexData[0] = world.Transform(quad.topLeft);
                d.vertexData[1] = world.Transform(quad.topRight);
                d.vertexData[2] = world.Transform(quad.bottomRight);
                d.vertexData[3] = world.Transform(quad.bottomLeft);
                for (int i = 0; i < 4; i++)
                {
                    d.Bounds.AddPoint(d.vertexData[i]);
                }
            }

            TextureRegion2D region = d.TextureRegion;
            if (region == null || region.SourceRectangle.Width == 0 || region.SourceRectangle.Height == 0)
                return;
            DrawQuad(d, region, d.vertexData, currentAlpha);
        }

        void DrawQuad(Drawable d, TextureRegion2D region, Vector2[] corners, float alpha)
        {
            Texture2D texture = region.Texture ?? white;
            float u0 = 0, v0 = 0, u1 = 1, v1 = 1;
            if (region.Texture != null)
            {
                Rectangle src = region.SourceRectangle;
                u0 = (float)src.Left / texture.Width;
                v0 = (float)src.Top / texture.Height;
                u1 = (float)src.Right / texture.Width;
                v1 = (float)src.Bottom / texture.Height;
            }
            Batch(texture, MaterialEffect(d.Material), d.Material, corners, d.Tint * alpha,
                new Vector2(u0, v0), new Vector2(u1, v0), new Vector2(u1, v1), new Vector2(u0, v1));
        }

        /// <summary>
        /// Adds one quad (two triangles: corners 0-1-2 and 0-2-3), first drawing what is batched when
        /// the texture or state changes or the batch is full.
        /// </summary>
        void Batch(Texture2D texture, Effect effect, Material material, Vector2[] corners, Color color, Vector2 uv0, Vector2 uv1, Vector2 uv2, Vector2 uv3)
        {
            if (quadCount > 0 && (quadCount == MaxQuads || texture != batchTexture || effect != batchEffect
                || material.blendState != batchBlend || material.depthStencilState != batchDepthStencil))
            {
                Flush();
            }
            batchTexture = texture;
            batchEffect = effect;
            batchBlend = material.blendState;
            batchDepthStencil = material.depthStencilState;

            int v = quadCount * 4;
            vertices[v + 0] = new VertexPositionColorTexture(new Vector3(corners[0], 0), color, uv0);
            vertices[v + 1] = new VertexPositionColorTexture(new Vector3(corners[1], 0), color, uv1);
            vertices[v + 2] = new VertexPositionColorTexture(new Vector3(corners[2], 0), color, uv2);
            vertices[v + 3] = new VertexPositionColorTexture(new Vector3(corners[3], 0), color, uv3);
            quadCount++;
        }

        /// <summary>
        /// Each slot's region attachment, in the skeleton's draw order, as a quad of its atlas page
        /// through the node's world matrix, drawn with the Spine's own shader.
        /// </summary>
        void DrawSpine(Spine spine)
        {
            Matrix2D world = spine.WorldMatrix;
            Effect effect = spine.Shader;
            EffectParameter transform = effect == null ? null : effect.Parameters["MatrixTransform"];
            if (transform == null)
            {
                effect = spine.Material.effect ?? plainEffect;
            }
            else
            {
                transform.SetValue(plainEffect.Projection);
            }
            Color color = spine.Tint * currentAlpha;
            foreach (global::Spine.Slot slot in spine.Skeleton.Slots)
            {
                global::Spine.RegionAttachment attachment = slot.Attachment as global::Spine.RegionAttachment;
                if (attachment == null || attachment.region == null)
                    continue;
                Texture2D texture = attachment.region.page.rendererObject as Texture2D;
                if (texture == null)
                    continue;
                attachment.ComputeWorldVertices(slot.Bone, spineVertices);
                // Corners run bottom left, top left, top right, bottom right in the skeleton's y-up space.
                for (int i = 0; i < 4; i++)
                {
                    spine.vertexData[i] = world.Transform(new Vector2(spineVertices[i * 2], spineVertices[i * 2 + 1]));
                    spine.Bounds.AddPoint(spine.vertexData[i]);
                }
                global::Spine.AtlasRegion region = attachment.region;
                float u0 = (float)region.x / texture.Width, v0 = (float)region.y / texture.Height;
                float u1 = (float)(region.x + region.width) / texture.Width, v1 = (float)(region.y + region.height) / texture.Height;
                Batch(texture, effect, spine.Material, spine.vertexData, color,
                    new Vector2(u0, v1), new Vector2(u0, v0), new Vector2(u1, v0), new Vector2(u1, v1));
            }
        }

        Effect MaterialEffect(Material material)
        {
            // The game's alpha-test effect discards texels with no alpha, so a mask writes the
            // stencil only where it shows.
            if (material.depthStencilState == Material.alphaMaskWrite)
                return Game.Instance.AlphaTestEffect;
            return material.effect ?? plainEffect;
        }

        void Flush()
        {
            if (quadCount == 0)
                return;
            device.BlendState = batchBlend ?? BlendState.AlphaBlend;
            device.DepthStencilState = batchDepthStencil ?? DepthStencilState.None;
            device.RasterizerState = RasterizerState.CullNone;
            device.SamplerStates[0] = SamplerState.LinearClamp;
            foreach (EffectPass pass in batchEffect.CurrentTechnique.Passes)
            {
                pass.Apply();
                device.Textures[0] = batchTexture;
                device.DrawUserIndexedPrimitives(PrimitiveType.TriangleList, vertices, 0, quadCount * 4, indices, 0, quadCount * 2);
            }
            quadCount = 0;
        }

        /// <summary>
        /// Text is drawn by the SpriteBatch from the world matrix split into position, rotation and
        /// scale; its colour is the style's colour times the tint and alpha.
        /// </summary>
        void DrawText(Text text)
        {
            string s = text.GetText();
            SpriteFont font = text.Style.Font;
            if (font == null || string.IsNullOrEmpty(s))
                return;
            Flush();

            Matrix2D m = text.WorldMatrix;
            float det = m.M11 * m.M22 - m.M12 * m.M21;
            float scaleX = (float)Math.Sqrt(m.M11 * m.M11 + m.M12 * m.M12);
            float scaleY = (float)Math.Sqrt(m.M21 * m.M21 + m.M22 * m.M22) * Math.Sign(det == 0 ? 1 : det);
            float rotation = (float)Math.Atan2(m.M12, m.M11);
            Vector2 origin = text.Anchor * font.MeasureString(s);
            Color color = new Color(text.Style.Color.ToVector4() * text.Tint.ToVector4()) * currentAlpha;

            Material material = text.Material;
            batch.Begin(SpriteSortMode.Deferred, material.blendState, SamplerState.LinearClamp, material.depthStencilState, RasterizerState.CullNone, material.effect);
            batch.DrawString(font, s, m.Translation, color, rotation, origin, new Vector2(scaleX, scaleY), SpriteEffects.None, 0);
            batch.End();
        }
    }
}
