using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using WELLEVIO;
using WELLEVIO.Core;
using Xunit;
using Game = WELLEVIO.Game;

// The menu jobs played from the title as a new user plays them: real mouse clicks, key presses and game pad
// buttons through X (XTest) and SDL (a virtual pad) into the game's own input reading. Each test ends back on the title.
public class MenuJobTests : IDisposable
{
    public void Dispose() => ToTitle();

    [Fact]
    public void IntroHandsOnToTheLoaderWhichLoadsEverythingAndEndsOnTheTitle()
    {
        GameRunner.Start();
        var g = Game.Instance;
        Assert.Equal(new[] { typeof(IntroScene), typeof(PreloaderScene) }, GameRunner.BootScenes.Take(2));
        Assert.Equal(typeof(SplashScene), GameRunner.BootScenes.Last());
        Assert.Empty((IList)Field(g, "manifest"));
        Assert.True((float)Field(Field(g, "preloader"), "loaded") > 0.99f);
        Assert.NotNull(g.Assets.GetJson("level36"));
        Assert.NotNull(g.Common.copy);
    }

    [Fact]
    public void TitleOpensSettingsByMouseClosesThemByBackspaceAndPlaysByPad()
    {
        var splash = ToTitle();
        Click(splash, "settingsButton");
        Until(() => Top is SettingsScene);
        Run(1);
        Key(0xff08); // BackSpace
        Until(() => Top == splash);
        Pad(0); // A on the play button, the first layer
        Until(() => Top is CharacterSelectScene);
    }

    [Fact]
    public void SettingsMuteMusicAndSoundByClickButNotByHovering()
    {
        var settings = ToSettings();
        MoveTo(Position(settings, "muteMusicButton"));
        for (int i = 0; i < 3; i++, Step(draw: true))
            Assert.False(Audio.IsMute(Audio.MuteType.Music));
        Click(settings, "muteMusicButton");
        Assert.True(Audio.IsMute(Audio.MuteType.Music));
        Assert.False(Audio.IsMute(Audio.MuteType.Sound));
        Click(settings, "muteButton");
        Assert.True(Audio.IsMute(Audio.MuteType.Sound) && Audio.IsMute(Audio.MuteType.VO));
        Click(settings, "muteMusicButton");
        Click(settings, "muteButton");
        Assert.False(Audio.IsMute(Audio.MuteType.Music) || Audio.IsMute(Audio.MuteType.Sound) || Audio.IsMute(Audio.MuteType.VO));
    }

    [Fact]
    public void SettingsStepThroughTheTwelveLanguagesByKeyboardSavingEachAndRetitlingTheTitle()
    {
        var splash = ToTitle();
        Key(0xff52); // Up to the settings button, Return presses it
        Key(0xff0d);
        Until(() => Top is SettingsScene);
        Key(0xff52); // Up to the language row
        foreach (var language in new[] { "fr", "de", "it", "cn", "kr", "ru", "es", "es-LA", "pt", "pl", "tr" })
        {
            Key(0xff53); // Right
            Assert.Equal(language, Game.Instance.Common.language);
            Assert.Equal(language, SaveData.LoadGame().language);
            Assert.False(Game.Instance.Common.save.playVo);
        }
        Assert.Same(Game.Instance.Assets.GetTextureRegion("game_title_tr"), ((Sprite)Field(splash, "title")).TextureRegion);
        Key(0xff53);
        Assert.Equal("en", SaveData.LoadGame().language);
        Assert.True(Game.Instance.Common.save.playVo);
    }

    [Fact]
    public void AgeGateTurnsAWrongYearAwayAndOpensThePolicyForARightOne()
    {
        var settings = ToSettings();
        var policy = ((Node)Field(settings, "policyButton")).HitArea.Value;
        Click(new Vector2(policy.Center.X, policy.Bottom - 10));
        Until(() => Top is AgeGateScene);
        var gate = Top;
        Run(1);
        TypeYear(gate, DateTime.Now.Year.ToString());
        Run(1);
        Assert.Same(gate, Top);
        Assert.Equal("", Field(gate, "text"));
        TypeYear(gate, "1980");
        Until(() => Top is SettingsScene);
        var tracked = TrackingAndroid.Events.Last(e => e.Name == "parental_gate");
        Assert.Equal(true, tracked.Parameters["success"]);
    }

    [Fact]
    public void CharacterSelectTurnsByPadAndPlaysTheChosenHeroIntoLevelSelect()
    {
        var g = Game.Instance;
        var splash = ToTitle();
        bool firstPlay = g.Common.firstPlay;
        g.Common.firstPlay = false; // a return visit: play goes to the level select
        try
        {
            Click(splash, "playButton");
            Until(() => Top is CharacterSelectScene);
            var select = Top;
            Run(1);
            Pad(14); // D-pad right
            Run(1);
            Assert.Equal("owlette", ((CharacterCarousel)Field(select, "carousel")).SelectedCharacter);
            Click(select, "playButton");
            Until(() => Top is LevelSelectScene);
            Assert.Equal("owlette", g.Common.selectedCharacter);
        }
        finally
        {
            g.Common.firstPlay = firstPlay;
        }
    }

    [Fact]
    public void LevelSelectStartsTheClickedLevelAndEscapeGoesBackToCharacterSelectAlsoAfterTheSettings()
    {
        var g = Game.Instance;
        ToTitle();
        g.App.ShowLevelSelectScene();
        Until(() => Top is LevelSelectScene);
        var levels = Top;
        Run(1);
        Click(levels, "settingsButton");
        Until(() => Top is SettingsScene);
        Key(0xff08); // BackSpace
        Until(() => Top == levels);
        Key(0xff1b); // Escape
        Until(() => Top is CharacterSelectScene);

        g.App.ShowLevelSelectScene();
        Until(() => Top is LevelSelectScene);
        Run(1);
        var button = ((System.Collections.Generic.List<LevelSelectButton>)Field(Top, "levelButtons")).First(b => !b.Locked
            && b.WorldMatrix.Translation.X > g.GetLeftEdge() + 100 && b.WorldMatrix.Translation.X < g.GetRightEdge() - 100);
        var at = button.WorldMatrix.Translation;
        MoveTo(at + new Vector2(0, 300)); // a drag from the ground onto the level starts nothing
        XTestFakeButtonEvent(display, 1, 1, 0);
        for (int y = 300; y >= 0; y -= 50)
            MoveTo(at + new Vector2(0, y));
        XTestFakeButtonEvent(display, 1, 0, 0);
        MoveTo(at);
        Run(0.5f);
        Assert.True(Top is LevelSelectScene);
        Click(at);
        Until(() => Top is RacePreloaderScene);
        Assert.Equal((int)button.Index, g.Common.level.ID);
        Assert.Equal((int)button.Index, SaveData.LoadGame().level);
        Run(1.1f); // the level's atlas loads a second in
    }

    // --- the game stepped as its loop steps it, and input given to it through X and SDL ---

    static readonly MethodInfo update = typeof(Microsoft.Xna.Framework.Game).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
    static readonly MethodInfo draw = typeof(Microsoft.Xna.Framework.Game).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance);
    static TimeSpan total;

    static BaseScene Top => Game.Instance.Scene.TopScene;

    // One frame: Update, and with draw its Draw, where the drawn nodes take the mouse (drawing is slow here).
    static void Step(float seconds = 0.02f, bool draw = false)
    {
        var elapsed = TimeSpan.FromSeconds(seconds);
        total += elapsed;
        try
        {
            update.Invoke(Game.Instance, new object[] { new GameTime(total, elapsed) });
            if (draw)
                MenuJobTests.draw.Invoke(Game.Instance, new object[] { new GameTime(total, elapsed) });
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.05f)
            Step(0.05f);
    }

    static void Until(Func<bool> done)
    {
        for (int i = 0; i < 200 && !done(); i++)
            Step(0.05f);
        Assert.True(done());
        Run(0.5f); // the scene's transition and first animations
    }

    static SplashScene ToTitle()
    {
        GameRunner.Start();
        if (!(Top is SplashScene) || Game.Instance.Scene.View.Children.Count > 1)
            Game.Instance.App.ShowSplashScene();
        Until(() => Top is SplashScene && Game.Instance.TransitionsContainer.Children.Count == 0);
        Run(1.5f); // its buttons grow in
        return (SplashScene)Top;
    }

    static BaseScene ToSettings()
    {
        Click(ToTitle(), "settingsButton");
        Until(() => Top is SettingsScene);
        Run(1);
        return Top;
    }

    static void TypeYear(BaseScene gate, string year)
    {
        var keypad = ((Container)Field(gate, "keypad")).Children.Cast<KeypadButton>();
        foreach (char digit in year)
            Click(keypad.First(k => k.id == digit - '0').WorldMatrix.Translation);
    }

    static object Field(object o, string name)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (f != null)
                return f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, name);
    }

    static Vector2 Position(object scene, string node) => ((Node)Field(scene, node)).WorldMatrix.Translation;

    [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string name);
    [DllImport("libX11.so.6")] static extern int XSync(IntPtr display, int discard);
    [DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr display, ulong keysym);
    [DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, ulong delay);
    [DllImport("libXtst.so.6")] static extern int XTestFakeButtonEvent(IntPtr display, uint button, int isPress, ulong delay);
    [DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, int isPress, ulong delay);
    [DllImport("libSDL2-2.0.so.0")] static extern void SDL_ShowWindow(IntPtr window);
    [DllImport("libSDL2-2.0.so.0")] static extern void SDL_RaiseWindow(IntPtr window);
    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_NumJoysticks();
    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
    [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickOpen(int index);
    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

    static IntPtr display;

    // The X events reach the game through SDL's event loop, as in the game's own run loop; keys need its window
    // shown and focused, as Run would have it.
    static void Pump()
    {
        if (display == IntPtr.Zero)
        {
            display = XOpenDisplay(null);
            SDL_ShowWindow(Game.Instance.Window.Handle);
            SDL_RaiseWindow(Game.Instance.Window.Handle);
        }
        XSync(display, 0);
        var platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.Instance);
        platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
    }

    // A virtual point, through the letterbox and the window's place on the screen.
    static void MoveTo(Vector2 at)
    {
        Pump();
        var g = Game.Instance;
        Rectangle box = g.RendererBounds;
        XTestFakeMotionEvent(display, -1, g.Window.ClientBounds.X + box.X + (int)(at.X * box.Width / g.VirtualScreenDimensions.Width),
            g.Window.ClientBounds.Y + box.Y + (int)(at.Y * box.Height / g.VirtualScreenDimensions.Height), 0);
        Pump();
        Step(draw: true);
    }

    static void Click(Vector2 at)
    {
        MoveTo(at);
        XTestFakeButtonEvent(display, 1, 1, 0);
        Pump();
        Step(draw: true);
        XTestFakeButtonEvent(display, 1, 0, 0);
        Pump();
        Step(draw: true);
    }

    static void Click(object scene, string button) => Click(Position(scene, button));

    static void Key(ulong keysym)
    {
        Pump();
        XTestFakeKeyEvent(display, XKeysymToKeycode(display, keysym), 1, 0);
        Pump();
        Step();
        XTestFakeKeyEvent(display, XKeysymToKeycode(display, keysym), 0, 0);
        Pump();
        Step();
    }

    // SDL game controller buttons: 0 A, 1 B, 11-14 D-pad up, down, left, right. The game reads the first pad: a
    // virtual one (a game controller) is attached unless another test left one.
    static void Pad(int button)
    {
        if (SDL_NumJoysticks() == 0)
            SDL_JoystickAttachVirtual(1, 6, 15, 0);
        IntPtr pad = SDL_JoystickOpen(0);
        Pump();
        SDL_JoystickSetVirtualButton(pad, button, 1);
        Pump();
        Step();
        SDL_JoystickSetVirtualButton(pad, button, 0);
        Pump();
        Step();
    }
}
