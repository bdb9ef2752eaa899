/*
 * Draws an integer as a row of digit sprites using ten textures named prefix_0 to prefix_9.
 * Setting Value or Anchor rebuilds the digits, but SetAnchor only stores the anchor.
 */
using Microsoft.Xna.Framework;
using System.Collections.Generic;

namespace WELLEVIO
{
    public class NumberSprite : Container
    {
        public Vector2 Anchor {
            get { return _anchor; }
            set {
                _anchor = value;
                SetValue(_value);
            }
        }
        private Vector2 _anchor;

        public int Value {
            get { return _value; }
            set { SetValue(value); }
        }
        private int _value;
        /// <summary>
        /// Indexed by digit, so entry 7 holds the texture named textureName + "_7".
        /// </summary>
        private TextureRegion2D[] numberTextures = new TextureRegion2D[10];
        private List<Sprite> numberSprites = new List<Sprite>();
        private Container holder = new Container();

        public NumberSprite(string textureName = "number_white_small")
        {
            for (int i = 0; i < numberTextures.Length; i++)
                numberTextures[i] = Game.Instance.Assets.GetTextureRegion(textureName + "_" + i);

            AddChild(holder);
        }

        /// <summary>
        /// Changes the anchor without rebuilding the digits, so it takes effect only at the next
        /// Value or Anchor assignment.
        /// </summary>
        public void SetAnchor(float x, float y)
        {
            _anchor.X = x;
            _anchor.Y = y;
        }

        public void SetAnchor(float x)
        {
            _anchor.X = x;
            _anchor.Y = x;
        }

        private void SetValue(int value)
        {
            this._value = value;

            // Destroys and clears the previous digits before rebuilding, so only the current
            // value's sprites remain in holder.
            for (int i = 0; i < this.numberSprites.Count; i++)
            {
                this.numberSprites[i].Visible = false;
                this.numberSprites[i].Destroy();
                this.numberSprites[i] = null;
            }

            this.numberSprites.Clear();

            char[] digits = value.ToString().ToCharArray();
            float w = 0, h = 0;

            for (int i = 0; i < digits.Length; i++)
            {
                // Each character of value.ToString() is converted to its numeric value, which
                // selects the texture for that digit.
                int v = (int)char.GetNumericValue(digits[i]);
                Sprite sprite = new Sprite(numberTextures[v]);
                sprite.Anchor = _anchor;
                if (sprite.TextureRegion.Size.Y > h)
                {
                    h = sprite.TextureRegion.Size.Y;
                }
                holder.AddChild(sprite);
                numberSprites.Add(sprite);
            }

            for (int i = 0; i < this.numberSprites.Count; i++)
            {
                Sprite sprite = numberSprites[i];
                // Places digits left to right. With anchor.X 0.5 and two digits 20 wide, the
                // digits land at X 10 and 30, w ends at 40, and holder.X = -20, which centres the
                // number.
                sprite.X = w + (sprite.TextureRegion.Size.X * Anchor.X);
                w += sprite.TextureRegion.Size.X;
            }

            holder.X = -w * Anchor.X;
        }
    }
}
