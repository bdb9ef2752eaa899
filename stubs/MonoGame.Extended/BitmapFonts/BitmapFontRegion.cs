// Stand-in for MonoGame.Extended's bitmap font glyph (not on NuGet): the glyph's texture region, its offsets, advance and kerning against following characters.
using System.Collections.Generic;
using WELLEVIO;

namespace MonoGame.Extended.BitmapFonts
{
    public class BitmapFontRegion
    {
        public int Character { get; private set; }
        public TextureRegion2D TextureRegion { get; private set; }
        public int XOffset { get; private set; }
        public int YOffset { get; private set; }
        public int XAdvance { get; private set; }
        /// <summary>Extra advance keyed by the code point of the character that follows this one.</summary>
        public Dictionary<int, int> Kernings { get; } = new Dictionary<int, int>();

        public BitmapFontRegion(TextureRegion2D textureRegion, int character, int xOffset, int yOffset, int xAdvance)
        {
            TextureRegion = textureRegion;
            Character = character;
            XOffset = xOffset;
            YOffset = yOffset;
            XAdvance = xAdvance;
        }
    }
}
