/*
 * Lays out a string as one Sprite per bitmap-font glyph, grouping the sprites into one container
 * per line under a holder. Layout happens once in the constructor: each code point is looked up in
 * the font and placed at the pen position plus the glyph offsets, and the pen then advances by the
 * glyph advance, letter spacing and any kerning pair. SetAnchor afterwards shifts each line
 * container by a fraction of its own size, or anchors the lone sprite when there is exactly one
 * glyph.
 */
using System.Collections.Generic;
using MonoGame.Extended.BitmapFonts;
using Microsoft.Xna.Framework;

namespace WELLEVIO
{
    public class MultilineSpriteText : Container
    {
        /// <summary>
        /// Every glyph sprite in layout order across all lines; its count decides which SetAnchor
        /// path runs.
        /// </summary>
        public List<Sprite> Glyphs { get; } = new List<Sprite>();
        private Vector2 _anchor;

        /// <summary>
        /// The setter only stores the value; only the SetAnchor methods move the lines.
        /// </summary>
        public Vector2 Anchor
        {
            get { return _anchor; }
            set { _anchor = value; }
        }

        BitmapFont bitmapFont;

        private readonly Container holder = new Container();
        private string text;
        List<Container> lines = new List<Container>();

        public MultilineSpriteText(string text, BitmapFont bitmapFont, int wrapWidth = -1)
        {
            this.bitmapFont = bitmapFont;

            AddChild(holder);

            this.text = text;

            // Wrapping runs before layout, so any line breaks it inserts are handled by the
            // newline case below.
            if (wrapWidth > 0)
            {
                this.text = Utils.WrapText(this.text, wrapWidth);
                // The parameter is reassigned as well because the loop reads characters through
                // text while its bound uses this.text, and both must be the wrapped string.
                text = this.text;
            }

            int lineHeight = bitmapFont.LineHeight;

            Vector2 position = new Vector2(0, 0);

            BitmapFontRegion previousGlyph = null;

            // The first line container exists before the loop, so the text has at least one line
            // even when empty.
            lines.Add(new Container());
            holder.AddChild(lines[lines.Count - 1]);

            for (var charIndex = 0; charIndex < this.text.Length;)
            {
                int codepoint;
                if (char.IsLowSurrogate(text[charIndex]))
                {

                    codepoint = char.ConvertToUtf32(text[charIndex - 1], text[charIndex]);
                    charIndex += 2;
                }
                else if (char.IsHighSurrogate(text[charIndex]))
                {
                    // A high surrogate is joined with the next char into one code point, and both
                    // chars are consumed.
                    codepoint = char.ConvertToUtf32(text[charIndex], text[charIndex + 1]);
                    charIndex += 2;
                }
                else
                {
                    codepoint = text[charIndex];
                    charIndex++;
                }

                // special characters
                switch (codepoint)
                {
                    // A newline returns the pen to x 0, moves it down one LineHeight, starts a new
                    // line container and clears the previous glyph, so kerning never pairs across
                    // lines.
                    case '\n':
                        position.X = 0;
                        position.Y += lineHeight;
                        previousGlyph = null;

                        lines.Add(new Container());
                        holder.AddChild(lines[lines.Count - 1]);

                        continue;
                    // Carriage returns are dropped, so "\r\n" breaks the line once.
                    case '\r':
                        continue;
                }

                var glyph = bitmapFont.GetCharacterRegion(codepoint);
                // Code points missing from the font are skipped without advancing the pen.
                if (glyph == null)
                {
                    continue;
                }

                var textureRegion = glyph.TextureRegion;
                var source = textureRegion.Frame;

                var sprite = new Sprite(textureRegion);
                sprite.X = position.X + glyph.XOffset;
                sprite.Y = position.Y + glyph.YOffset;

                lines[lines.Count - 1].AddChild(sprite);
                Glyphs.Add(sprite);

                // Example: XAdvance 10, LetterSpacing 1 and a kerning pair of −2 move the pen 9
                // units. The pair is looked up on the previous glyph, keyed by the current code
                // point, and only while the static BitmapFont.UseKernings is set.
                int kerning = glyph.XAdvance + bitmapFont.LetterSpacing;
                if (BitmapFont.UseKernings && previousGlyph != null)
                {
                    int kerningAmount;
                    if (previousGlyph.Kernings.TryGetValue(codepoint, out kerningAmount))
                    {
                        kerning += kerningAmount;
                    }
                }

                position.X += kerning;
                previousGlyph = glyph;
            }
        }

        /// <summary>
        /// With several glyphs each line is shifted by its own Width and Height times the anchor,
        /// e.g. a 200-wide line at anchor X 0.5 moves to X −100; a single glyph is anchored
        /// directly instead. The other two overloads do the same with separate or equal components.
        /// </summary>
        public void SetAnchor(Vector2 anchor)
        {
            _anchor = anchor;

            if (Glyphs.Count == 1)
            {
                Glyphs[0].SetAnchor(anchor);
            }
            else
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    var line = lines[i];

                    line.X = -line.Width * _anchor.X;
                    line.Y = -line.Height * _anchor.Y;
                }
            }
        }
        public void SetAnchor(float x, float y)
        {
            _anchor.X = x;
            _anchor.Y = y;

            if (Glyphs.Count == 1)
            {
                Glyphs[0].SetAnchor(x, y);
            }
            else
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    var line = lines[i];

                    line.X = -line.Width * _anchor.X;
                    line.Y = -line.Height * _anchor.Y;
                }
            }
        }
        public void SetAnchor(float x)
        {
            _anchor.X = x;
            _anchor.Y = x;

            if (Glyphs.Count == 1)
            {
                Glyphs[0].SetAnchor(x);
            }
            else
            {
                for (int i = 0; i < lines.Count; i++)
                {
                    var line = lines[i];

                    line.X = -line.Width * _anchor.X;
                    line.Y = -line.Height * _anchor.Y;
                }
            }
        }
    }
}
