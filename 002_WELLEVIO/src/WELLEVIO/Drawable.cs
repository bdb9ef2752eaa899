using Microsoft.Xna.Framework;
using MonoGame.Extended;
using WELLEVIO.Rendering;

namespace WELLEVIO
{
    /// <summary>
    /// A node with something to draw: a texture region placed by its anchor (a fraction of its size),
    /// tinted, and drawn with its material's effect, blend and depth-stencil state.
    /// </summary>
    public class Drawable : Container
    {
        public Material Material { get; set; } = new Material();
        public TextureRegion2D TextureRegion { get; set; }
        public Vector2 Anchor { get; set; }
        public Color Tint { get; set; } = Color.White;

        /// <summary>
        /// Corners in stage coordinates, clockwise from the top left, as last computed for drawing.
        /// </summary>
        public Vector2[] vertexData = new Vector2[4];

        /// <summary>
        /// Stage-space box of what was last drawn; the Renderer empties it before each draw.
        /// </summary>
        public BoundingRect Bounds = new BoundingRect();

        public void SetAnchor(float a)
        {
            Anchor = new Vector2(a, a);
        }

        public void SetAnchor(float x, float y)
        {
            Anchor = new Vector2(x, y);
        }

        public void SetAnchor(Vector2 a)
        {
            Anchor = a;
        }

        /// <summary>
        /// Maps the corners of the content rectangle through the world matrix into vertexData and Bounds.
        /// </summary>
        public virtual void CalculateVertices()
        {
            Vector2 size = ContentSize();
            Matrix2D world = WorldMatrix;
            Vector2 min = -Anchor * size;
            Vector2 max = min + size;
            vertexData[0] = world.Transform(min);
            vertexData[1] = world.Transform(new Vector2(max.X, min.Y));
            vertexData[2] = world.Transform(max);
            vertexData[3] = world.Transform(new Vector2(min.X, max.Y));
            for (int i = 0; i < vertexData.Length; i++)
            {
                Bounds.AddPoint(vertexData[i]);
            }
        }

        public virtual void Draw(Renderer renderer)
        {
            CalculateVertices();
            renderer.Render(this);
        }

        /// <summary>
        /// Unscaled size of the content: the measured string of a Text, otherwise the texture region
        /// (none for a Spine, which has no region).
        /// </summary>
        internal Vector2 ContentSize()
        {
            Text text = this as Text;
            if (text != null)
            {
                return text.Style.Font == null || text.GetText() == null ? Vector2.Zero : text.Style.Font.MeasureString(text.GetText());
            }
            if (TextureRegion == null)
            {
                return Vector2.Zero;
            }
            return TextureRegion.Size;
        }

        internal override void AddContentBounds(BoundingRect rect, Matrix2D transform)
        {
            Quad quad = this as Quad;
            if (quad != null)
            {
                rect.AddPoint(transform.Transform(quad.topLeft));
                rect.AddPoint(transform.Transform(quad.topRight));
                rect.AddPoint(transform.Transform(quad.bottomRight));
                rect.AddPoint(transform.Transform(quad.bottomLeft));
                return;
            }
            Vector2 size = ContentSize();
            if (size == Vector2.Zero)
            {
                return;
            }
            Vector2 min = -Anchor * size;
            Vector2 max = min + size;
            rect.AddPoint(transform.Transform(min));
            rect.AddPoint(transform.Transform(new Vector2(max.X, min.Y)));
            rect.AddPoint(transform.Transform(max));
            rect.AddPoint(transform.Transform(new Vector2(min.X, max.Y)));
        }
    }
}
