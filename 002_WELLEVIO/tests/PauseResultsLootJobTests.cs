using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using WELLEVIO;
using WELLEVIO.Core;
using Xunit;
using Game = WELLEVIO.Game;

/// <summary>
/// Pause, help, resume and home; results with replay, next and home; the loot crate and the upgrades; progress saved
/// for the next start. Played on the tests' one game from level 1, frame by frame through its own Update (and Draw
/// where InteractionManager has to see a click), with mouse clicks through XTest, Escape in the key list MonoGame's
/// SDL platform keeps, and pad B on an SDL virtual game controller.
/// </summary>
public class PauseResultsLootJobTests
{
    static readonly MethodInfo update = typeof(Microsoft.Xna.Framework.Game).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
    static readonly MethodInfo draw = typeof(Microsoft.Xna.Framework.Game).GetMethod("Draw", BindingFlags.NonPublic | BindingFlags.Instance);
    static TimeSpan total;

    static void Frame(float seconds = 0.05f, bool drawn = false)
    {
        var elapsed = TimeSpan.FromSeconds(seconds);
        total += elapsed;
        try
        {
            update.Invoke(Game.Instance, new object[] { new GameTime(total, elapsed) });
            if (drawn) draw.Invoke(Game.Instance, new object[] { new GameTime(total, elapsed) });
        }
        catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
    }

    static void Wait(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.05f) Frame();
    }

    /// <summary>Steps until T is on top and no transition covers it.</summary>
    static T WaitFor<T>(float seconds = 10) where T : BaseScene
    {
        var g = Game.Instance;
        for (float t = 0; t < seconds && !(g.Scene.TopScene is T && g.TransitionsContainer.Children.Count == 0); t += 0.05f) Frame();
        return Assert.IsType<T>(g.Scene.TopScene);
    }

    static string Stack => string.Join(",", ((IList)typeof(SceneManager).GetField("sceneStack", BindingFlags.NonPublic | BindingFlags.Instance)
        .GetValue(Game.Instance.Scene)).Cast<object>().Select(s => s.GetType().Name));

    static object Field(object o, string name)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (f != null) return f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, name);
    }

    /// <summary>Starts level 1 on a fresh save (tutorial seen), once no transition is running.</summary>
    static void StartLevel1(SaveData save)
    {
        var g = Game.Instance;
        for (int i = 0; i < 200 && g.TransitionsContainer.Children.Count > 0; i++) Frame();
        g.Common.save = save;
        save.raceTutorialComplete = true;
        g.App.LoadLevel(1);
    }

    static void Home(Game g, SaveData save, string character)
    {
        g.Common.save = save;
        g.Common.selectedCharacter = character;
        g.App.ShowSplashScene();
        WaitFor<SplashScene>();
    }

    [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string name);
    [DllImport("libX11.so.6")] static extern int XSync(IntPtr display, int discard);
    [DllImport("libSDL2-2.0.so.0")] static extern void SDL_PumpEvents();
    [DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, ulong delay);
    [DllImport("libXtst.so.6")] static extern int XTestFakeButtonEvent(IntPtr display, uint button, int isPress, ulong delay);
    static IntPtr display;

    /// <summary>A left click on the middle of a scene's button, through the letterbox, in three drawn frames.</summary>
    static void Click(object owner, string button)
    {
        var g = Game.Instance;
        var at = ((Node)Field(owner, button)).WorldMatrix.Translation;
        Rectangle box = g.RendererBounds;
        int x = g.Window.ClientBounds.X + box.X + (int)(at.X * box.Width / g.VirtualScreenDimensions.Width);
        int y = g.Window.ClientBounds.Y + box.Y + (int)(at.Y * box.Height / g.VirtualScreenDimensions.Height);
        if (display == IntPtr.Zero) display = XOpenDisplay(null);
        XTestFakeMotionEvent(display, -1, x, y, 0);
        XSync(display, 0);
        SDL_PumpEvents();
        Frame(0.016f, true);
        foreach (int press in new[] { 1, 0 })
        {
            XTestFakeButtonEvent(display, 1, press, 0);
            XSync(display, 0);
            SDL_PumpEvents();
            Frame(0.016f, true);
        }
    }

    static List<Keys> KeysDown => (List<Keys>)typeof(Keyboard).GetField("_keys", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

    static void HoldEscape(float seconds)
    {
        KeysDown.Add(Keys.Escape);
        Wait(seconds);
        KeysDown.Remove(Keys.Escape);
        Wait(0.1f);
    }

    static void Press(Keys key)
    {
        KeysDown.Add(key);
        Frame();
        KeysDown.Remove(key);
        Frame();
    }

    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_NumJoysticks();
    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickDetachVirtual(int index);
    [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickOpen(int index);
    [DllImport("libSDL2-2.0.so.0")] static extern void SDL_JoystickClose(IntPtr joystick);
    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte down);
    [DllImport("libSDL2-2.0.so.0")] static extern void SDL_JoystickUpdate();

    /// <summary>MonoGame's own SDL event handling, which connects and disconnects pads.</summary>
    static void PumpPlatform()
    {
        var platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.Instance);
        platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
    }

    static void PressB(IntPtr pad)
    {
        foreach (byte down in new byte[] { 1, 0 })
        {
            SDL_JoystickSetVirtualButton(pad, 1, down); // SDL_CONTROLLER_BUTTON_B
            SDL_JoystickUpdate();
            Frame();
        }
    }

    [Fact]
    public void PauseHelpResumeAndHomeFromARace()
    {
        GameRunner.Start();
        var g = Game.Instance;
        var save = g.Common.save;
        StartLevel1(new SaveData());
        // The game reads the first pad: a virtual one another test left attached is used as it is.
        bool attached = SDL_NumJoysticks() == 0;
        int index = attached ? SDL_JoystickAttachVirtual(1, 6, 15, 0) : 0; // SDL_JOYSTICK_TYPE_GAMECONTROLLER
        PumpPlatform();
        IntPtr pad = SDL_JoystickOpen(index);
        try
        {
            var race = WaitFor<RaceModeScene>();

            // Escape held pauses once, held again resumes once (in the intro: at once), and its release doesn't pause again.
            HoldEscape(0.6f);
            Assert.Equal("RaceModeScene,PauseScene", Stack);
            Assert.True(race.isPaused);
            HoldEscape(0.6f);
            Assert.Equal("RaceModeScene", Stack);
            Assert.False(race.isPaused);

            // The HUD's pause button; help pages on and closes back to pause; close resumes after the countdown.
            Click(Field(race, "hud"), "pauseButton");
            var pause = WaitFor<PauseScene>();
            Wait(1.2f);
            Click(pause, "helpButton");
            var help = WaitFor<HelpScene>();
            Wait(1.2f);
            Click(help, "nextButton");
            Assert.Equal(1, ((Carousel)Field(help, "carousel")).Index);
            Press(Keys.Back); // Backspace: help's close button sits off a 5:4 screen such as Xvfb's default
            pause = WaitFor<PauseScene>();
            Wait(1.2f);
            Click(pause, "closeButton");
            Wait(4);
            Assert.Equal("RaceModeScene", Stack);
            Assert.False(race.isPaused);

            // Escape after that pauses again; pad B closes the pause, and pauses the race.
            HoldEscape(0.1f);
            Assert.Equal("RaceModeScene,PauseScene", Stack);
            Wait(0.6f);
            PressB(pad);
            Wait(4);
            Assert.Equal("RaceModeScene", Stack);
            Assert.False(race.isPaused);
            PressB(pad);
            pause = WaitFor<PauseScene>();
            Assert.True(race.isPaused);

            Wait(1.2f);
            Click(pause, "homeButton");
            WaitFor<SplashScene>();
        }
        finally
        {
            SDL_JoystickClose(pad);
            if (attached) SDL_JoystickDetachVirtual(index);
            PumpPlatform();
            Home(g, save, g.Common.selectedCharacter);
        }
    }

    [Fact]
    public void ResultsReplayNextAndHome()
    {
        GameRunner.Start();
        var g = Game.Instance;
        var save = g.Common.save;
        try
        {
            StartLevel1(new SaveData());
            WaitFor<RaceModeScene>().End();
            var results = WaitFor<ResultsScene>();
            Wait(3);
            // Each star stamps its particles while it pops in.
            Assert.Equal(Math.Min((int)Field(results, "rank") + 1, 3), ((IList)Field(results, "emitters")).Count);

            Click(results, "replayButton");
            WaitFor<RaceModeScene>().End();
            WaitFor<ResultsScene>();
            Wait(2);
            // Enter confirms the focused button, next: level 1 goes on to level 2.
            Press(Keys.Enter);
            WaitFor<NavigateModeScene>();
            Assert.Equal(1, g.Common.level.ID);
            Assert.Equal(1, g.Common.save.level);

            g.App.gameScene.End();
            results = WaitFor<ResultsScene>();
            Wait(2);
            Click(results, "homeButton");
            WaitFor<SplashScene>();
        }
        finally
        {
            Home(g, save, g.Common.selectedCharacter);
        }
    }

    [Fact]
    public void LootCrateAndUpgradesThenTheNextLevel()
    {
        GameRunner.Start();
        var g = Game.Instance;
        var save = g.Common.save;
        string character = g.Common.selectedCharacter;
        try
        {
            g.Common.selectedCharacter = "catboy";
            StartLevel1(new SaveData());
            var race = WaitFor<RaceModeScene>();
            // The race ends with enough crystals to fill the first crate's bar (config loot_progression[0]).
            race.Signals.next.Dispatch(new GameSceneEventArgs(race, 500, (int)g.Common.config["game"]["loot_progression"][0]));
            var results = WaitFor<ResultsScene>();
            Assert.True(g.Common.save.loot);
            var before = g.Common.save.characterProgress.Select(c => (int[])c.progressIndices.Clone()).ToArray();
            Wait(2);

            Click(results, "nextButton");
            var crate = WaitFor<LootCrateScene>();
            Assert.False(g.Common.save.loot);
            // Each hero has gained one step in one of its four stats.
            var upgrades = (int[])Field(crate, "upgrades");
            for (int i = 0; i < 3; i++)
            {
                var after = g.Common.save.characterProgress[i].progressIndices;
                Assert.InRange(upgrades[i], 0, 3);
                Assert.Equal(before[i][upgrades[i]] + 1, after[upgrades[i]]);
                Assert.Equal(before[i].Sum() + 1, after.Sum());
            }
            Wait(1.2f);

            Click(crate, "nextButton");
            var upgrade = WaitFor<UpgradeScene>();
            // The wheel turns to each hero in turn, ending on the one just played, and shows it its own upgrade.
            string[] stats = { "amulet", "speed", "steering", "boost" }, heroes = { "catboy", "owlette", "gekko" };
            var shown = new List<string>();
            for (int i = 0; i < 300 && !(bool)Field(upgrade, "upgradesComplete"); i++)
            {
                Frame();
                foreach (var reward in upgrade.Children.OfType<LootReward>().ToList())
                {
                    string hero = ((CharacterCarousel)Field(upgrade, "carousel")).SelectedCharacter;
                    if (shown.LastOrDefault() == hero) continue;
                    shown.Add(hero);
                    var icon = g.Assets.GetTextureRegion("icon_powerup_" + stats[upgrades[Array.IndexOf(heroes, hero)]] + "_" + hero);
                    Assert.Same(icon, reward.icon.TextureRegion);
                }
            }
            Assert.Equal(new[] { "owlette", "gekko", "catboy" }, shown);
            Wait(0.5f);
            string chosen = ((CharacterCarousel)Field(upgrade, "carousel")).SelectedCharacter;
            Click(upgrade, "playButton");
            // Level 1 isn't a menu level: play goes straight on to level 2 with the chosen hero.
            WaitFor<NavigateModeScene>();
            Assert.Equal(chosen, g.Common.selectedCharacter);
            Assert.Equal(1, g.Common.level.ID);
        }
        finally
        {
            Home(g, save, character);
        }
    }

    [Fact]
    public void ProgressIsSavedForTheNextStart()
    {
        GameRunner.Start();
        var g = Game.Instance;
        var save = g.Common.save;
        try
        {
            StartLevel1(new SaveData());
            WaitFor<RaceModeScene>().End();
            WaitFor<ResultsScene>();

            // What the game's constructor reads at the next start: the save in $HOME/Documents, made at the first start.
            Assert.True(File.Exists(Path.Combine(Environment.GetEnvironmentVariable("HOME"), "Documents", "save_data.bin")));
            Assert.True(SaveData.Exists());
            var loaded = SaveData.LoadGame();
            var played = g.Common.save.levelProgress[0];
            Assert.True(played.score > 0);
            Assert.Equal(played.score, loaded.levelProgress[0].score);
            Assert.Equal(played.rank, loaded.levelProgress[0].rank);
            Assert.False(loaded.levelProgress[1].locked);
            Assert.True(loaded.levelProgress[2].locked);
        }
        finally
        {
            Home(g, save, g.Common.selectedCharacter);
        }
    }
}
