using System.Collections.Generic;
using MonoGame.Extended.BitmapFonts;
using Spine;
using WELLEVIO;
using WELLEVIO.Core;
using Xunit;

public class SpineAndFontTests
{
    // Lunagirl as the game builds her, noting what her skeleton reports instead of throwing at a villain.
    class LunagirlProbe : LunagirlView
    {
        public readonly List<string> log = new List<string>();

        public LunagirlProbe() : base("lunagirl", "catboy", null)
        {
            Spine.State.Complete += entry => log.Add("complete " + entry.Animation.Name);
        }

        protected override void OnAnimationEvent(TrackEntry trackEntry, Event e)
        {
            log.Add(e.Data.name + " in " + trackEntry.Animation.Name);
        }
    }

    [Fact]
    public void VillainAttackAnimationFiresItsAttackEventThenCompletesIntoIdle()
    {
        GameRunner.Start(); // with the skeletons and atlases its manifest loads
        var view = new LunagirlProbe();
        view.Attack();
        for (int frame = 0; frame < 90; frame++)
            view.Update(1 / 30f);
        view.Running(); // stops the next attack Attack scheduled

        string attack = view.log[1].Substring("complete ".Length);
        Assert.StartsWith("attack", attack);
        Assert.Equal("attack in " + attack, view.log[0]);
        Assert.Equal("complete " + attack, view.log[1]);
        // Then only the queued idle loops on, with no further attack.
        Assert.NotEmpty(view.log.GetRange(2, view.log.Count - 2));
        Assert.All(view.log.GetRange(2, view.log.Count - 2), entry => Assert.Equal("complete idle", entry));
    }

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
