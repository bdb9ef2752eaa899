/*
 * Builds a scrolling backdrop of a space layer with two sky tiles and a cliff layer with four
 * tiles, plus a screen-wide sprite under the cliffs. Update turns an angle into horizontal scroll
 * and moves the cliffs faster than space. The space layer wraps as one block, while the cliffs
 * recycle tile by tile.
 */
using System.Collections.Generic;

namespace WELLEVIO
{
    public class Skybox : Container
    {
        readonly Container space;
        readonly Container cliff;
        readonly Sprite bg;

        public Skybox()
        {
            space = CreateSpaceLayer();
            space.X = -200;
            space.Scale = new Microsoft.Xna.Framework.Vector2(2.5f);
            AddChild(space);

            cliff = CreateCliffLayer();
            cliff.X = -200;
            cliff.Y = 510;
            cliff.Scale = new Microsoft.Xna.Framework.Vector2(1.4f);
            AddChild(cliff);

            bg = new Sprite(Game.Instance.Assets.GetTextureRegion("track_tile_00"));
            bg.Height = 200;
            bg.Width = Game.Instance.VirtualScreenDimensions.Width;
            bg.Y = cliff.Y;
            AddChild(bg);
        }

        Container CreateSpaceLayer()
        {
            Container c = new Container();

            for (int j = 0; j < 2; j++)
            {
                Sprite s = new Sprite(Game.Instance.Assets.GetTextureRegion("sky_loop"));
                s.X = j * s.Width;
                c.AddChild(s);
            }

            return c;
        }

        Container CreateCliffLayer()
        {
            Container c = new Container();

            for (int j = 0; j < 4; j++)
            {
                Sprite s = new Sprite(Game.Instance.Assets.GetTextureRegion("moon_cliffs_bg_loop_" + Utils.PadNum(j + 1, 2)));
                s.X = j * s.Width;
                s.Anchor = new Microsoft.Xna.Framework.Vector2(0, 1);
                c.AddChild(s);
            }

            return c;
        }

        public void Update(float angle, float deltaTime)
        {
            // Scroll per frame is angle × deltaTime × 0.003 for space and × 0.005 for the cliffs.
            UpdateSpaceLayer(angle * 0.003f * deltaTime);
            UpdateCliffLayer(angle * 0.005f * deltaTime);
        }

        public void UpdateSpaceLayer(float dx)
        {
            // This is one tile's width in parent units; the second tile hides the one-width jump.
            float width = (space.Children[0] as Sprite).Width * space.Scale.X;

            space.X += dx;
            // Keeps X within [-width, 0]; e.g. with width 2000, X 10 becomes -1990.
            if (space.X > 0)
                space.X -= width;
            if (space.X < -width)
                space.X += width;
        }

        public void UpdateCliffLayer(float dx)
        {
            Container c = cliff;
            // Copies the children because AddChild and AddChildAt reorder them inside the loop.
            List<Node> nList = new List<Node>(c.Children);
            for (int i = 0; i < nList.Count; i++)
            {
                Sprite n = (Sprite)nList[i];
                n.X += dx;
                if (n.X < -n.Width)
                {
                    // A tile off the left moves after the snapshot's last tile, and +dx covers
                    // that tile not having moved yet this pass; width 512 and last X 1000 give
                    // 1512 + dx.
                    n.X = nList[nList.Count - 1].X + n.Width + dx;
                    c.AddChild(n);
                }
                else if (n.X > Game.Instance.VirtualScreenDimensions.Width)
                {
                    // A tile past the screen's right edge moves before the first tile and is
                    // re-added at index 0 to keep left-to-right order.
                    n.X = nList[0].X - n.Width + dx;
                    c.AddChildAt(n, 0);
                }
            }
        }
    }
}
