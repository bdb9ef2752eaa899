/*
 * Defines a text style and a container that shows possibly multi-line text through Text children.
 * When a wrap width is set the string is wrapped first; centred text containing line breaks is
 * split into one centred Text per line stacked downward, and anything else becomes a single Text.
 * The anchor methods reach the child only when there is exactly one line.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace WELLEVIO
{
    /// <summary>
    /// Style handed to each Text; the constructors default Color to black, Align to Left and
    /// WrapWidth to −1, and any WrapWidth of 0 or below means no wrapping.
    /// </summary>
    public struct TextStyle
    {
        public SpriteFont Font { get; set; }
        public int WrapWidth { get; set; }
        public TextAlignment Align { get; set; }
        public Color Color { get; set; }

        public TextStyle(SpriteFont font)
        {
            this.Font = font;
            this.Color = Color.Black;
            this.Align = TextAlignment.Left;
            this.WrapWidth = -1;
        }

        public TextStyle(SpriteFont font, Color color)
        {
            this.Font = font;
            this.Color = color;
            this.Align = TextAlignment.Left;
            this.WrapWidth = -1;
        }

        public TextStyle(SpriteFont font, Color color, TextAlignment align)
        {
            this.Font = font;
            this.Color = color;
            this.Align = align;
            this.WrapWidth = -1;
        }

        public TextStyle(SpriteFont font, Color color, int wrapWidth)
        {
            this.Font = font;
            this.Color = color;
            this.Align = TextAlignment.Left;
            this.WrapWidth = wrapWidth;
        }

        public TextStyle(SpriteFont font, Color color, TextAlignment align, int wrapWidth)
        {
            this.Font = font;
            this.Color = color;
            this.Align = align;
            this.WrapWidth = wrapWidth;
        }
    }

    public class MultilineText : Container
    {
        protected List<Text> lines = new List<Text>();

        private string text;
        /// <summary>
        /// Public field; changing it after construction takes effect only on the next SetText.
        /// </summary>
        public TextStyle Style;
        private Container holder = new Container();
        
        private Vector2 _anchor;
        public Vector2 Anchor
        {
            get { return _anchor; }
            set { _anchor = value; }
        }

        /// <summary>
        /// default(TextStyle) leaves WrapWidth at 0, so such text is not wrapped.
        /// </summary>
        public MultilineText(string value, TextStyle style = default(TextStyle))
        {
            this.text = value;
            this.Style = style;

            AddChild(holder);

            if (Style.WrapWidth > 0)
            {
                this.text = Utils.WrapText(this.text, Style.WrapWidth);
            }

            // Centred text is split so each line centres on its own width; every line is anchored
            // at 0.5 and placed at Y = its own height times its index, e.g. 20-high lines land at
            // 0, 20 and 40. These children are added to this container directly, not to holder.
            if (Style.Align == TextAlignment.Center && this.text.Contains("\n"))
            {
                var splits = this.text.Split('\n');
                for (var i = 0; i < splits.Length; ++i)
                {
                    var text = new Text(splits[i], Style);
                    text.SetAnchor(0.5f);
                    text.Y = text.Height * i;

                    AddChild(text);
                    lines.Add(text);
                }
            }
            else
            {
                // This single Text keeps its default anchor until SetAnchor is called.
                var text = new Text(this.text, Style);

                AddChild(text);
                lines.Add(text);
            }
        }

        /// <summary>
        /// Rebuilds all children; centred text with line breaks produces one child per line, and
        /// other text becomes a single Text child.
        /// </summary>
        public void SetText(string text)
        {
            this.text = text;

            if (Style.WrapWidth > 0)
            {
                this.text = Utils.WrapText(this.text, Style.WrapWidth);
            }

            // Clearing Children drops every child, holder included, before the new lines are
            // added.
            Children.Clear();
            lines.Clear();

            if (Style.Align == TextAlignment.Center && this.text.Contains("\n"))
            {
                var splits = this.text.Split('\n');
                for (var i = 0; i < splits.Length; ++i)
                {
                    var splitText = splits[i];
                    var t = new Text(splitText, Style);
                    t.SetText(splitText);
                    t.SetAnchor(0.5f);
                    t.Y = t.Height * i;

                    AddChild(t);
                    lines.Add(t);
                }
            }
            else
            {
                var t = new Text(this.text, Style);
                // The stored anchor is reapplied so a rebuilt single line keeps its placement.
                t.SetAnchor(_anchor);

                AddChild(t);
                lines.Add(t);
            }
        }

        /// <summary>
        /// With more than one line the value is only stored, and split centred lines keep their 0.5
        /// anchor; the other overloads follow the same rule.
        /// </summary>
        public void SetAnchor(Vector2 anchor)
        {
            _anchor = anchor;

            if (lines.Count == 1)
            {
                lines[0].SetAnchor(anchor);
            }
        }

        public void SetAnchor(float x, float y)
        {
            _anchor.X = x;
            _anchor.Y = y;

            if (lines.Count == 1)
            {
                lines[0].SetAnchor(x, y);
            }
        }

        public void SetAnchor(float x)
        {
            _anchor.X = x;
            _anchor.Y = x;

            if (lines.Count == 1)
            {
                lines[0].SetAnchor(x);
            }
        }
    }
}
