using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using MonoGame.Extended;
using MonoGame.Extended.BitmapFonts;

namespace WELLEVIO
{
    /// <summary>
    /// Lays out one Sprite per glyph inside an inner holder container, so anchoring moves the
    /// holder rather than each glyph.
    /// </summary>
    public class SpriteText : Container
    {
        BitmapFont bitmapFont;
        private Vector2 _anchor;
        public Vector2 Anchor
        {
            get
            {
                return _anchor;
            }

            // The setter only stores the value and repositions nothing; use SetAnchor to move the
            // text.
            set
            {
                _anchor = value;
            }
        }

        public List<Sprite> Glyphs { get; } = new List<Sprite>();

        string text;

        /// <summary>
        /// Every glyph is a child of this one node, so SetAnchor can offset the whole text block by
        /// moving just the holder.
        /// </summary>
        readonly Container holder = new Container();

        /// <summary>
        /// Initialize text object
        /// </summary>
        /// <param name="text"></param>
        /// <param name="bitmapFont"></param>
        public SpriteText(string text, BitmapFont bitmapFont)
        {
            this.bitmapFont = bitmapFont;
            AddChild(holder);
            SetText(text);
        }

        /// <summary>
        /// Change text 
        /// </summary>
        /// <param name="text"></param>
        public void SetText(string text)
        {
            // Save text
            this.text = text;

            // Clear old text sprites (if necessary)
            if (Glyphs.Count > 0)
            {
                for (int i = 0; i < Glyphs.Count; i++)
                {
                    // Old glyphs are destroyed, not just dropped from the list, because each one
                    // is also a child of the holder.
                    Glyphs[i].Destroy();
                }
                Glyphs.Clear();
            }

            // Grab line-height
            int lineHeight = bitmapFont.LineHeight;

            // Create position
            Vector2 position = new Vector2(0, 0);

            // Previous BitmapFontRegion
            BitmapFontRegion previousCharacter = null;

            // Loop through string
            for (int i = 0; i < text.Length;)
            {
                // Grab UTF32 character
                int character;
                if (Char.IsLowSurrogate(text[i]))
                {
                    character = char.ConvertToUtf32(text[i - 1], text[i]);
                    i += 2;
                }
                else if (Char.IsHighSurrogate(text[i]))
                {
                    // A high surrogate is combined with the next char and both are consumed, so
                    // GetCharacterRegion gets the full code point for characters above U+FFFF.
                    character = char.ConvertToUtf32(text[i], text[i + 1]);
                    i += 2;
                }
                else
                {
                    character = text[i];
                    i++;
                }

                // Deal with special characters
                switch (character)
                {
                    // A newline returns the pen to column 0 and moves it down one LineHeight.
                    // Clearing previousCharacter means no kerning is applied across lines.
                    case '\n':
                        position.X = 0;
                        position.Y += lineHeight;
                        previousCharacter = null;
                        continue;

                    // Carriage returns are dropped, so "\r\n" gives a single line break.
                    case '\r':
                        continue;
                }

                // Get character from the BitmapFont's regions
                BitmapFontRegion characterRegion = bitmapFont.GetCharacterRegion(character);

                // A character the font lacks makes no sprite and no advance. previousCharacter
                // stays on the last drawn glyph for kerning.
                if (characterRegion != null)
                {
                    // Get the Glyph's texture region
                    TextureRegion2D textureRegion = characterRegion.TextureRegion;

                    // Create glyph
                    Sprite glyph = new Sprite(textureRegion);

                    // Position glyph
                    glyph.X = position.X + characterRegion.XOffset;
                    // Offsets move only this glyph; the pen advances by XAdvance and
                    // LetterSpacing, not by the offsets.
                    glyph.Y = position.Y + characterRegion.YOffset;

                    // Add glyph to holder
                    holder.AddChild(glyph);

                    // Add glyph to our glyphs
                    Glyphs.Add(glyph);

                    // Get the advance of X
                    int advanceX = characterRegion.XAdvance + bitmapFont.LetterSpacing;

                    // Check for kerning
                    int kerning;
                    // Kerning is looked up on the previous glyph, keyed by the current code point.
                    // For example, XAdvance 10, LetterSpacing 2 and kerning -1 move the pen 11.
                    if (BitmapFont.UseKernings && previousCharacter != null
                                               && previousCharacter.Kernings.TryGetValue(character, out kerning))
                    {
                        advanceX += kerning;
                    }

                    // Inch forward
                    position.X += advanceX;

                    // Update last character
                    previousCharacter = characterRegion;
                }
            }

            // The stored anchor goes to a single glyph itself, or offsets the holder of more glyphs.
            holder.X = 0;
            holder.Y = 0;
            SetAnchor(_anchor);
        }

        public void SetTint(string hex)
        {
            for (int i = 0; i < Glyphs.Count; i++)
            {
                // This tints only the glyphs that exist now; SetText creates new sprites that
                // don't receive this tint.
                Glyphs[i].Tint = new Color().FromHex(hex);
            }
        }

        public new void SetAnchor(Vector2 anchor)
        {
            _anchor = anchor;

            // Let 1-glyph-text dynamically set own anchor to center of glyph.
            if (Glyphs.Count == 1)
            {
                // For one glyph the anchor goes to the sprite itself and the holder offset is left
                // as it is.
                Glyphs[0].SetAnchor(anchor);
                return;
            }

            // For example, a 200x40 holder with anchor (0.5, 0.5) sits at (-100, -20), centring
            // the text on this container's origin.
            holder.X = -holder.Width * _anchor.X;
            holder.Y = -holder.Height * _anchor.Y;
        }

        public new void SetAnchor(float x, float y)
        {
            _anchor.X = x;
            _anchor.Y = y;

            // Let 1-glyph-text dynamically set own anchor to center of glyph.
            if (Glyphs.Count == 1)
            {
                Glyphs[0].SetAnchor(x, y);
                return;
            }

            holder.X = -holder.Width * _anchor.X;
            holder.Y = -holder.Height * _anchor.Y;
        }

        /// <summary>
        /// One value sets both axes, so SetAnchor(0.5f) centres the text.
        /// </summary>
        public new void SetAnchor(float x)
        {
            _anchor.X = x;
            _anchor.Y = x;

            // Let 1-glyph-text dynamically set own anchor to center of glyph.
            if (Glyphs.Count == 1)
            {
                Glyphs[0].SetAnchor(x);
                return;
            }

            holder.X = -holder.Width * _anchor.X;
            holder.Y = -holder.Height * _anchor.Y;
        }
    }
}
