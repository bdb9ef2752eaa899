/*
 * Drives the running game through its menus and checks where it ends up: the boot order, settings
 * (mute and language), the age gate, character select and level select. Each test works from the
 * current top scene with `Click`, `Tap`, `TapPad` or `Drag`. It then checks `Top`, the save read
 * back by `SaveData.LoadGame` and members fetched by name with `Field`. `Show` waits for a scene
 * and then runs half a second more, so that each input lands after the transition has settled.
 * `ToSettings`, `TypeYear` and `Position` are the shared steps the tests reuse.
 */
using System;
using System.Collections;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using WELLEVIO;
using WELLEVIO.Core;
using Xunit;
using static GameRunner;
using static Input;
using Game = WELLEVIO.Game;

// The menu jobs played from the title as a new user plays them: real mouse clicks, key presses and game pad
// buttons through X (XTest) and SDL (a virtual pad) into the game's own input reading. Each test starts and ends on
// the title.
public class MenuJobTests : GameTest
{
    [Fact]
    public void IntroHandsOnToTheLoaderWhichLoadsEverythingAndEndsOnTheTitle()
    {
        var g = Game.Instance;
        // The first two boot scenes must be the intro and then the preloader, and the last must be
        // the splash, which is the title.
        Assert.Equal(new[] { typeof(IntroScene), typeof(PreloaderScene) }, BootScenes.Take(2));
        Assert.Equal(typeof(SplashScene), BootScenes.Last());
        // An empty manifest and a loaded fraction above 0.99 mean the preloader got through its
        // whole list. A level's JSON and the common copy are spot checks of what it loaded.
        Assert.Empty((IList)Field(g, "manifest"));
        Assert.True((float)Field(Field(g, "preloader"), "loaded") > 0.99f);
        Assert.NotNull(g.Assets.GetJson("level36"));
        Assert.NotNull(g.Common.copy);
    }

    [Fact]
    public void TitleOpensSettingsByMouseClosesThemByBackspaceAndPlaysByPad()
    {
        // The title is kept by reference, so the return by Backspace is checked as the same scene
        // and not merely the same type.
        var splash = Top;
        ToSettings();
        Tap(Keys.Back);
        Show(() => Top == splash);
        TapPad(Buttons.A); // on the play button, the first layer
        Show(() => Top is CharacterSelectScene);
    }

    [Fact]
    public void SettingsMuteMusicAndSoundByClickButNotByHovering()
    {
        var settings = ToSettings();
        MoveTo(Position(settings, "muteMusicButton"));
        // The loop's increment runs `Step` after each assert. So the assert runs three times, the
        // first before any frame, with the pointer resting on the button throughout.
        for (int i = 0; i < 3; i++, Step(drawn: true))
            Assert.False(Audio.IsMute(Audio.MuteType.Music));
        Click(settings, "muteMusicButton");
        Assert.True(Audio.IsMute(Audio.MuteType.Music));
        Assert.False(Audio.IsMute(Audio.MuteType.Sound));
        // `muteButton` mutes both sound and voice-over, while music has its own button. The second
        // click on each toggles it back, leaving every channel unmuted.
        Click(settings, "muteButton");
        Assert.True(Audio.IsMute(Audio.MuteType.Sound) && Audio.IsMute(Audio.MuteType.VO));
        Click(settings, "muteMusicButton");
        Click(settings, "muteButton");
        Assert.False(Audio.IsMute(Audio.MuteType.Music) || Audio.IsMute(Audio.MuteType.Sound) || Audio.IsMute(Audio.MuteType.VO));
    }

    [Fact]
    public void SettingsStepThroughTheTwelveLanguagesByKeyboardSavingEachAndRetitlingTheTitle()
    {
        var splash = Top;
        Tap(Keys.Up); // to the settings button, Return presses it
        Tap(Keys.Enter);
        Show(() => Top is SettingsScene);
        Tap(Keys.Up); // to the language row
        // Starting from English, each Right moves to the next code, so these eleven plus "en" are
        // the twelve. Each choice must already be in the save and must turn voice-over off.
        foreach (var language in new[] { "fr", "de", "it", "cn", "kr", "ru", "es", "es-LA", "pt", "pl", "tr" })
        {
            Tap(Keys.Right);
            Assert.Equal(language, Game.Instance.Common.language);
            Assert.Equal(language, SaveData.LoadGame().language);
            Assert.False(Game.Instance.Common.save.playVo);
        }
        // After Turkish, the splash captured before settings opened now holds the "game_title_tr"
        // region in its title sprite.
        Assert.Same(Game.Instance.Assets.GetTextureRegion("game_title_tr"), ((Sprite)Field(splash, "title")).TextureRegion);
        // The twelfth Right wraps back to English, which turns voice-over on again.
        Tap(Keys.Right);
        Assert.Equal("en", SaveData.LoadGame().language);
        Assert.True(Game.Instance.Common.save.playVo);
    }

    [Fact]
    public void AgeGateTurnsAWrongYearAwayAndOpensThePolicyForARightOne()
    {
        var settings = ToSettings();
        // The click goes to the hit area's horizontal centre, 10 units above its bottom edge, not
        // to the node's position.
        var policy = ((Node)Field(settings, "policyButton")).HitArea.Value;
        Click(new Vector2(policy.Center.X, policy.Bottom - 10));
        Show(() => Top is AgeGateScene);
        var gate = Top;
        // The gate gets a second to open before any digit is typed.
        Run(1);
        // The current year is refused: the gate stays on top and its entered text is emptied to
        // "".
        TypeYear(gate, DateTime.Now.Year.ToString());
        Run(1);
        Assert.Same(gate, Top);
        Assert.Equal("", Field(gate, "text"));
        // 1980 is accepted: the gate returns to settings, and the last "parental_gate" event
        // records success as true.
        TypeYear(gate, "1980");
        Show(() => Top is SettingsScene);
        var tracked = TrackingAndroid.Events.Last(e => e.Name == "parental_gate");
        Assert.Equal(true, tracked.Parameters["success"]);
    }

    [Fact]
    public void CharacterSelectTurnsByPadAndPlaysTheChosenHeroIntoLevelSelect()
    {
        var g = Game.Instance;
        g.Common.firstPlay = false; // a return visit: play goes to the level select
        Click(Top, "playButton");
        Show(() => Top is CharacterSelectScene);
        var select = Top;
        Run(1);
        // From catboy, the first hero, one DPadRight turns the carousel to owlette.
        TapPad(Buttons.DPadRight);
        Run(1);
        Assert.Equal("owlette", ((CharacterCarousel)Field(select, "carousel")).SelectedCharacter);
        Click(select, "playButton");
        Show(() => Top.GetType().Name == "LevelSelectScene");
        // The hero chosen on the carousel is carried into `Common.selectedCharacter`.
        Assert.Equal("owlette", g.Common.selectedCharacter);
    }

    [Fact]
    public void CharacterSelectTurnsOnASlowSwipeButNotOnAClick()
    {
        Click(Top, "playButton");
        Show(() => Top is CharacterSelectScene);
        var carousel = (CharacterCarousel)Field(Top, "carousel");
        Run(1);
        var v = Game.Instance.VirtualScreenDimensions;
        Click(new Vector2(v.Width * 0.5f, v.Height * 0.3f)); // on the hero, off the buttons
        Run(1);
        // A click on the hero, away from every button, leaves the carousel where it was.
        Assert.Equal("catboy", carousel.SelectedCharacter);
        // A slow swipe to the left, in moves of a few pixels, turns to the next hero.
        Drag(new Vector2(v.Width * 0.6f, v.Height * 0.3f), new Vector2(v.Width * 0.4f, v.Height * 0.3f), 80);
        Run(1);
        Assert.Equal("owlette", carousel.SelectedCharacter);
    }

    [Fact]
    public void LevelSelectStartsTheClickedLevelAndEscapeGoesBackToCharacterSelectAlsoAfterTheSettings()
    {
        var g = Game.Instance;
        // The level select is opened straight through `App` rather than from the title.
        g.App.ShowLevelSelectScene();
        Show(() => Top.GetType().Name == "LevelSelectScene");
        var levels = Top;
        Run(1);
        Click(levels, "settingsButton");
        Show(() => Top is SettingsScene);
        // Backspace closes settings back to the same level select, and Escape from there goes back
        // to character select.
        Tap(Keys.Back);
        Show(() => Top == levels);
        Tap(Keys.Escape);
        Show(() => Top is CharacterSelectScene);

        g.App.ShowLevelSelectScene();
        Show(() => Top.GetType().Name == "LevelSelectScene");
        Run(1);
        // Takes the first unlocked level button lying more than 100 units inside both screen
        // edges, so that the drag and the click land on it.
        var button = ((System.Collections.Generic.List<LevelSelectButton>)Field(Top, "levelButtons")).First(b => !b.Locked
            && b.WorldMatrix.Translation.X > g.GetLeftEdge() + 100 && b.WorldMatrix.Translation.X < g.GetRightEdge() - 100);
        var at = button.WorldMatrix.Translation;
        Drag(at + new Vector2(0, 300), at, 6); // a drag from the ground onto the level starts nothing
        Run(0.5f);
        Assert.True(Top.GetType().Name == "LevelSelectScene");
        Click(at);
        Show(() => Top is RacePreloaderScene);
        // The button's `Index` becomes the loaded level's ID and is written to the save at once.
        Assert.Equal((int)button.Index, g.Common.level.ID);
        Assert.Equal((int)button.Index, SaveData.LoadGame().level);
        Run(1.1f); // the level's atlas loads a second in
    }

    // Steps until the scene shows, then through its transition and first animations.
    static void Show(Func<bool> shown)
    {
        // `Until` is given the predicate with 10 as its bound.
        Until(shown, 10);
        Run(0.5f);
    }

    /// <summary>
    /// Opens settings from a scene that has a `settingsButton`, waits one second more and returns
    /// the settings scene, so the caller can click its nodes.
    /// </summary>
    static BaseScene ToSettings()
    {
        Click(Top, "settingsButton");
        Show(() => Top is SettingsScene);
        Run(1);
        return Top;
    }

    static void TypeYear(BaseScene gate, string year)
    {
        // A digit character maps to its keypad button by subtracting '0', so '8' finds the button
        // whose `id` is 8. Each click goes to that button's world translation.
        var keypad = ((Container)Field(gate, "keypad")).Children.Cast<KeypadButton>();
        foreach (char digit in year)
            Click(keypad.First(k => k.id == digit - '0').WorldMatrix.Translation);
    }

    /// <summary>
    /// Gives a named node's world translation, which `MoveTo` uses for hovering.
    /// </summary>
    static Vector2 Position(object scene, string node) => ((Node)Field(scene, node)).WorldMatrix.Translation;
}
