/*
 * Drawable text with a style, wrapped to Style.WrapWidth in the constructor and in SetText
 * whenever that width is positive. Width and Height report the unscaled measured size. Setting
 * them changes the scale so the drawn size matches the value. The constructor loads the projective
 * sprite effect with an orthographic projection over the virtual screen, and Draw passes this
 * object to the renderer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using WELLEVIO.Rendering;

namespace WELLEVIO
{
    public class Text : Drawable
    {
        public TextStyle Style;

        private string text;

        public float Width
        {
            get
            {
                // Measures the stored text, which may already be wrapped, ignoring scale and
                // truncating to whole pixels.
                return (int)Style.Font.MeasureString(text).X;
            }
            set
            {
                // With bounds width 200, setting 100 gives a scale of 0.5; a zero width falls back
                // to a scale of 1 to avoid dividing by zero.
                int w = GetBounds().Width;
                if (w != 0)
                    _scale.X = value / w;
                else
                    _scale.X = 1;
            }
        }

        public float Height
        {
            get
            {
                return (int)Style.Font.MeasureString(text).Y;
            }
            set
            {
                int h = GetBounds().Height;
                if (h != 0)
                    _scale.Y = value / h;
                else
                    _scale.Y = 1;
            }
        }

        public Text(string text, TextStyle style = default)
        {
            this.text = text;
            Style = style;

            if (Style.WrapWidth > 0)
                this.text = Utils.WrapText(this.text, Style.WrapWidth);

            Effect effect_ = Game.Instance.Content.Load<Effect>("effects/ProjectiveSpriteEffect");
            Material.effect = effect_;
            // Maps virtual-screen pixels with the origin at the top-left and y growing downward,
            // since bottom is Height and top is 0.
            Material.effect.Parameters["MatrixTransform"].SetValue(
                Matrix.CreateOrthographicOffCenter(
                    0, Game.Instance.VirtualScreenDimensions.Width,
                    Game.Instance.VirtualScreenDimensions.Height, 0, 1, 0
                )
            );
        }

        public string GetText() { return text; }

        public void SetText(string text)
        {
            this.text = text;
            // Text set later is wrapped the same way as constructor text.
            if (Style.WrapWidth > 0)
                this.text = Utils.WrapText(this.text, Style.WrapWidth);
        }

        /// <summary>
        /// Changing the font does not re-wrap text that is already stored.
        /// </summary>
        public void SetFont(SpriteFont font) { Style.Font = font; }

        public override void Draw(Renderer renderer)
        {
            renderer.Render(this);
        }
    }
}
