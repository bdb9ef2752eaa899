using System;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using WELLEVIO;
using WELLEVIO.Core;
using Xunit;
using Game = WELLEVIO.Game;

/// <summary>
/// The race, follow and chase modes, each played from its level to the results screen as a player would: keys, a drag
/// and a gamepad faked under Xvfb (XTest, SDL's virtual joystick) and read by the game's own Controller and Hud. The
/// game runs MonoGame's own frame (DoUpdate, now and then DoDraw) with 0.1 s frames, so a level takes seconds.
/// </summary>
public class RaceModeJobTests
{
    const ulong Left = 0xff51, Right = 0xff53, Enter = 0xff0d; // X keysyms
    const int PadA = 0, PadLeft = 13, PadRight = 14; // SDL game controller buttons

    [Fact]
    public void FirstRaceFromLevelSelectTeachesSteeringByDragAndRacesTheRivalsToResults()
    {
        var g = Started();
        g.App.ShowLevelSelectScene();
        StepUntil(() => g.Scene.TopScene is LevelSelectScene && g.TransitionsContainer.Children.Count == 0);
        var levels = (LevelSelectScene)g.Scene.TopScene;
        StepUntil(() => !(bool)Get(levels, "unlockingLevel")); // levels won by other tests unlock first
        Tap(Enter); // level 1 has the focus; choosing it runs the tutorial again
        StepUntil(() => g.Scene.TopScene is RaceModeScene);
        var race = (RaceModeScene)g.Scene.TopScene;

        // The tutorial halts the race until the player steers.
        StepUntil(() => race.isPaused);
        Assert.Equal("STEER", Get(race, "tutorialState"));
        var player = (Player)Get(race, "player");
        float x = player.WorldX;
        Drag(400, 600);
        Assert.False(race.isPaused);
        Assert.True(player.WorldX > x + 20, $"steered right from {x} to {player.WorldX}");

        PlayToResults(race, Keyboard);
        Assert.True(SaveData.LoadGame().raceTutorialComplete, "the tutorial is not shown again");
        Assert.All((Racer[])Get(race, "aiRacers"), r => Assert.True(r.Finished));
        Assert.False(g.Common.save.levelProgress[1].locked);
    }

    [Fact]
    public void FollowLevelSteeredWithTheArrowKeysReachesResults()
    {
        var g = Started();
        g.App.LoadLevel(2);
        StepUntil(() => g.Scene.TopScene is NavigateModeScene);
        var follow = (NavigateModeScene)g.Scene.TopScene;
        float minX = 0, maxX = 0;
        PlayToResults(follow, (player, toward, fire) =>
        {
            Keyboard(player, toward, fire);
            minX = Math.Min(minX, player.WorldX);
            maxX = Math.Max(maxX, player.WorldX);
        });
        Assert.True(minX < -50 && maxX > 50, $"steered between {minX} and {maxX}");
    }

    [Fact]
    public void ChaseSteeredWithTheGamepadCatchesTheVillainThreeTimesWithEmpBlastsAndReachesResults()
    {
        var g = Started();
        // The game reads the first pad: a virtual one another test left attached is used as it is.
        bool attached = SDL_NumJoysticks() == 0;
        int index = attached ? SDL_JoystickAttachVirtual(1, 6, 15, 0) : 0;
        IntPtr pad = SDL_JoystickOpen(index);
        try
        {
            g.App.LoadLevel(4);
            StepUntil(() => g.Scene.TopScene is ChaseModeScene);
            var chase = (ChaseModeScene)g.Scene.TopScene;
            var bar = ((Hud)Get(chase, "hud")).PowerBar;

            // The full power bar is set off in turn with the pad's A, Enter and a click on the bar.
            var worked = new bool[3];
            int tries = 0, trying = -1;
            PlayToResults(chase, (player, toward, fire) =>
            {
                if (trying >= 0 && bar.Charging) worked[trying] = true;
                if (fire) trying = tries++ % 3;
                SDL_JoystickSetVirtualButton(pad, PadLeft, (byte)(toward < 0 ? 1 : 0));
                SDL_JoystickSetVirtualButton(pad, PadRight, (byte)(toward > 0 ? 1 : 0));
                SDL_JoystickSetVirtualButton(pad, PadA, (byte)(fire && trying == 0 ? 1 : 0));
                Keyboard(player, 0, fire && trying == 1);
                if (fire && trying == 2)
                {
                    Pointer(bar.WorldMatrix.Translation);
                    Button(true);
                    Button(false);
                }
            });
            Assert.Equal(new[] { true, true, true }, worked);
            Assert.Equal(3, Get(chase, "chaseCount"));
            Assert.Equal(0, Get(chase, "villainLife")); // each of the three blasts hit
            Assert.Equal(Villain.STATE_END, Get(chase.villain, "state"));
        }
        finally
        {
            SDL_JoystickClose(pad);
            if (attached) SDL_JoystickDetachVirtual(index);
            Pump();
        }
    }

    /// <summary>
    /// Drives toward the nearest pickup or pad ahead and fires the amulet whenever the power bar is full, until the
    /// results scene shows. The input callback gets the player, the side to steer to (-1, 0, 1) and whether to fire.
    /// </summary>
    static void PlayToResults(GameScene scene, Action<Player, int, bool> input)
    {
        var g = Game.Instance;
        var player = (Player)Get(scene, "player");
        var hud = (Hud)Get(scene, "hud");
        bool fired = false;
        for (int i = 0; i < 4000 && !(g.Scene.TopScene is ResultsScene); i++)
        {
            var target = player.World == null ? null : player.FindNearestPickup(2500);
            int toward = target == null ? 0 : target.WorldX > player.WorldX + 30 ? 1 : target.WorldX < player.WorldX - 30 ? -1 : 0;
            bool fire = !fired && player.IsPowerFull && !hud.PowerBar.Charging && hud.PowerBar.Visible;
            fired = fire; // a press, then a release on the next frame
            input(player, toward, fire);
            Step(0.1f, i % 20 == 0);
        }
        input(player, 0, false);
        Assert.IsType<ResultsScene>(g.Scene.TopScene);
    }

    static ulong held;
    static void Keyboard(Player player, int toward, bool fire)
    {
        ulong want = toward < 0 ? Left : toward > 0 ? Right : 0;
        if (want != held)
        {
            if (held != 0) Key(held, false);
            if (want != 0) Key(want, true);
            held = want;
        }
        // Enter fires the power on its release.
        if (fire) Key(Enter, true);
        else if (Microsoft.Xna.Framework.Input.Keyboard.GetState().IsKeyDown(Microsoft.Xna.Framework.Input.Keys.Enter)) Key(Enter, false);
    }

    // ---- the game, stepped ----

    // The frame as MonoGame's loop runs it (Game.Tick, without its waiting for real time).
    static readonly MethodInfo update = typeof(Microsoft.Xna.Framework.Game).GetMethod("DoUpdate", BindingFlags.NonPublic | BindingFlags.Instance);
    static readonly MethodInfo draw = typeof(Microsoft.Xna.Framework.Game).GetMethod("DoDraw", BindingFlags.NonPublic | BindingFlags.Instance);
    static TimeSpan total;

    /// <summary>
    /// The game started and its content loaded, with its window shown and focused so it gets the faked keys.
    /// </summary>
    static Game Started()
    {
        GameRunner.Start();
        var g = Game.Instance;
        StepUntil(() => g.Common.config != null);
        SDL_ShowWindow(g.Window.Handle);
        SDL_SetWindowInputFocus(g.Window.Handle);
        StepUntil(() => g.TransitionsContainer.Children.Count == 0);
        return g;
    }

    /// <summary>
    /// One frame: SDL takes in the faked input, then the game updates by the given time (and draws, which is where
    /// pointer input reaches the nodes).
    /// </summary>
    static void Step(float seconds, bool drawn = false)
    {
        Pump();
        var elapsed = TimeSpan.FromSeconds(seconds);
        total += elapsed;
        var time = new GameTime(total, elapsed);
        try
        {
            update.Invoke(Game.Instance, new object[] { time });
            if (drawn) draw.Invoke(Game.Instance, new object[] { time });
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    static void StepUntil(Func<bool> done, int frames = 600)
    {
        for (int i = 0; i < frames && !done(); i++) Step(0.1f, i % 20 == 0);
        Assert.True(done(), "stuck on " + Game.Instance.Scene.TopScene);
    }

    static object Get(object o, string field)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (f != null) return f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, field);
    }

    // ---- input faked under Xvfb ----

    [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string name);
    [DllImport("libX11.so.6")] static extern int XSync(IntPtr display, int discard);
    [DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr display, ulong keysym);
    [DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, int isPress, ulong delay);
    [DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, ulong delay);
    [DllImport("libXtst.so.6")] static extern int XTestFakeButtonEvent(IntPtr display, uint button, int isPress, ulong delay);
    [DllImport("libSDL2-2.0.so.0")] static extern void SDL_ShowWindow(IntPtr window);
    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_SetWindowInputFocus(IntPtr window);
    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_NumJoysticks();
    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickAttachVirtual(int type, int naxes, int nbuttons, int nhats);
    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickDetachVirtual(int index);
    [DllImport("libSDL2-2.0.so.0")] static extern IntPtr SDL_JoystickOpen(int index);
    [DllImport("libSDL2-2.0.so.0")] static extern void SDL_JoystickClose(IntPtr joystick);
    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

    static IntPtr display;
    static IntPtr Display => display != IntPtr.Zero ? display : (display = XOpenDisplay(null));

    /// <summary>
    /// MonoGame reads its key list from the SDL events its platform handles, so they are handled here as in its loop.
    /// </summary>
    static void Pump()
    {
        var platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.Instance);
        platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
    }

    static void Key(ulong keysym, bool down)
    {
        XTestFakeKeyEvent(Display, XKeysymToKeycode(Display, keysym), down ? 1 : 0, 0);
        XSync(Display, 0);
    }

    static void Tap(ulong keysym)
    {
        Key(keysym, true);
        Step(0.05f);
        Key(keysym, false);
        Step(0.05f);
    }

    /// <summary>
    /// Moves the pointer to a point of the virtual screen (through the letterbox) in a drawn frame.
    /// </summary>
    static void Pointer(Vector2 virtualPoint)
    {
        var g = Game.Instance;
        Rectangle box = g.RendererBounds;
        XTestFakeMotionEvent(Display, -1, g.Window.ClientBounds.X + box.X + (int)virtualPoint.X * box.Width / g.VirtualScreenDimensions.Width,
            g.Window.ClientBounds.Y + box.Y + (int)virtualPoint.Y * box.Height / g.VirtualScreenDimensions.Height, 0);
        XSync(Display, 0);
        Step(0.05f, true);
    }

    static void Button(bool down)
    {
        XTestFakeButtonEvent(Display, 1, down ? 1 : 0, 0);
        XSync(Display, 0);
        Step(0.05f, true);
    }

    /// <summary>
    /// Presses at virtual x = from, drags to x = to in a few moves and lets go.
    /// </summary>
    static void Drag(int from, int to)
    {
        Pointer(new Vector2(from, 400));
        Button(true);
        for (int x = from; x <= to; x += (to - from) / 4) Pointer(new Vector2(x, 400));
        Button(false);
    }
}
