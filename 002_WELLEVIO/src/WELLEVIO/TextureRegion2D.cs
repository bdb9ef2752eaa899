using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WELLEVIO
{
    /// <summary>
    /// A rectangle of a texture. A region without a texture draws as plain white (White, 1x1, scaled
    /// to size by the sprite) or, with no size, not at all (Empty).
    /// </summary>
    public class TextureRegion2D
    {
        public static readonly TextureRegion2D Empty = new TextureRegion2D(null, 0, 0, 0, 0);
        public static readonly TextureRegion2D White = new TextureRegion2D(null, 0, 0, 1, 1);

        public Texture2D Texture { get; }
        public Rectangle SourceRectangle { get; }

        public Rectangle Frame
        {
            get { return SourceRectangle; }
        }

        public Vector2 Size
        {
            get { return new Vector2(SourceRectangle.Width, SourceRectangle.Height); }
        }

        public TextureRegion2D(Texture2D texture)
            : this(texture, 0, 0, texture.Width, texture.Height)
        {
        }

        public TextureRegion2D(Texture2D texture, int x, int y, int width, int height)
        {
            Texture = texture;
            SourceRectangle = new Rectangle(x, y, width, height);
        }
    }
}
