/*
 * Loads one asset of each built content kind through a new AssetManager and checks each arrived
 * whole: sizes, counts, the same sound back, font coverage of every string, and a song with
 * length. Not being a GameTest, it only calls Start, which boots the game once per process, and no
 * reset follows.
 */
using System.Linq;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using MonoGame.Extended.BitmapFonts;
using Newtonsoft.Json.Linq;
using WELLEVIO;
using WELLEVIO.Core;
using Xunit;

public class ContentTests
{
    [Fact]
    public void BuiltContentOfEveryKindLoadsThroughTheAssetManager()
    {
        GameRunner.Start();
        // A fresh AssetManager on the game's ContentManager and device: its constructor loads both effects.
        var assets = new AssetManager(Game.Instance.Content, Game.Instance.GraphicsDevice);
        Assert.NotNull(assets.ProjectionEffect.Parameters["MatrixTransform"]);

        assets.Load("images/pj_buttons_1x", out TextureAtlas atlas);
        assets.Load("images/ui_bg_loot_1x", out Texture2D image);
        assets.Load("data/levels", out JToken levels);
        assets.Load("data/strings", out JToken strings);
        assets.Load("char_select_0.4x", "spine/char_select_0.4x", out SpineData spine);
        assets.Load("fonts/MidaRo-Regular", out SpriteFont font);
        assets.Load("fonts/noto_sans_kr_42pt", out BitmapFont bitmapFont);
        assets.Load("audio/music/music_title_theme_00", out Song song);
        assets.Load("audio/vo/vo_en_midaro_00", out SoundEffect sound);

        // Lookups go by the file name without its folder: an atlas region by its own name, a lone
        // image by its file's name.
        Assert.Equal(240, assets.GetTextureRegion("btn_primary_large_out").Size.X);
        Assert.Equal(1664, assets.GetTextureRegion("ui_bg_loot_1x").Size.X);
        Assert.Equal(36, ((JArray)assets.GetJson("levels")["data"]).Count);
        Assert.Same(sound, assets.GetSound("vo_en_midaro_00"));
        // Every text the strings hold, in all 12 languages, has its glyphs in the fonts.
        var text = string.Concat(strings.SelectTokens("..*").OfType<JValue>().Select(v => (string)v));
        Assert.Empty(text.Where(c => !font.Characters.Contains(c)));
        Assert.NotNull(bitmapFont.GetCharacterRegion('레'));
        Assert.True(song.Duration.TotalMilliseconds > 0);
    }
}
