// Stand-in for MonoGame.Extended's bitmap font (its forked BitmapFonts are not on NuGet): glyph regions by code point, line height, letter spacing and kerning switch.
using System.Collections.Generic;

namespace MonoGame.Extended.BitmapFonts
{
    public class BitmapFont
    {
        /// <summary>Whether text layout adds the kerning pairs to the advances.</summary>
        public static bool UseKernings { get; set; } = true;

        readonly Dictionary<int, BitmapFontRegion> characterMap = new Dictionary<int, BitmapFontRegion>();

        public int LineHeight { get; private set; }
        public int LetterSpacing { get; set; }

        public BitmapFont(IEnumerable<BitmapFontRegion> regions, int lineHeight)
        {
            LineHeight = lineHeight;
            foreach (BitmapFontRegion region in regions)
                characterMap[region.Character] = region;
        }

        /// <summary>The glyph for the code point, or null when the font lacks it.</summary>
        public BitmapFontRegion GetCharacterRegion(int character)
        {
            BitmapFontRegion region;
            return characterMap.TryGetValue(character, out region) ? region : null;
        }
    }
}
