using MonoGame.Extended.BitmapFonts;
using WELLEVIO;
using Xunit;

public class SpineAndFontTests
{
    [Fact]
    public void SpriteTextPlacesGlyphsByTheFontsAdvancesSkipsMissingOnesAndBreaksLines()
    {
        GameRunner.Start();
        BitmapFont font = Game.Instance.Assets.GetBitmapFont("pj_regular_white_42");
        BitmapFontRegion a = font.GetCharacterRegion('A'), v = font.GetCharacterRegion('V');

        var text = new SpriteText("A\u0001V\nV", font);

        Assert.Equal(3, text.Glyphs.Count);
        Assert.Equal(a.XOffset, text.Glyphs[0].X);
        Assert.Equal(a.YOffset, text.Glyphs[0].Y);
        Assert.Equal(a.XAdvance + font.LetterSpacing + v.XOffset, text.Glyphs[1].X);
        Assert.Same(v.TextureRegion, text.Glyphs[1].TextureRegion);
        Assert.Equal(v.XOffset, text.Glyphs[2].X);
        Assert.Equal(font.LineHeight + v.YOffset, text.Glyphs[2].Y);
    }
}
