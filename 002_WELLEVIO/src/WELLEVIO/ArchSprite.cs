/*
 * Builds an arch from three sprites, each anchored at bottom centre, inside one container. The two
 * side pieces sit half the top piece's width either side of the origin, and the top piece is
 * lifted above them.
 */
namespace WELLEVIO
{
    public class ArchSprite : Container
    {
        public ArchSprite(TextureRegion2D topTexture, TextureRegion2D leftTexture, TextureRegion2D rightTexture) : base()
        {
            var top = new Sprite(topTexture);
            top.SetAnchor(0.5f, 1);
            AddChild(top);

            var left = new Sprite(leftTexture);
            left.SetAnchor(0.5f, 1);
            AddChild(left);

            var right = new Sprite(rightTexture);
            right.SetAnchor(0.5f, 1);
            AddChild(right);

            // The top piece's bottom edge sits 80 units below the left piece's top. For example, a
            // 300-high left sprite puts the top at Y = -220, and a 400-wide top puts the sides at
            // X = -200 and +200.
            top.Y = -left.Height + 80;
            left.X = -top.Width * 0.5f;
            right.X = top.Width * 0.5f;
        }
    }
}
