using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using WELLEVIO;
using Xunit;
using Game = WELLEVIO.Game;

/// <summary>
/// The fight, rocket and rocket-to-Earth modes, each played from its level (LoadLevel, then the race preloader) to the
/// results screen with the arrow keys and Enter, faked under Xvfb and read by the game's own Controller and Hud. The
/// game is stepped through its own Update.
/// </summary>
public class FightRocketJobTests
{
    [Fact]
    public void FirstFightTeachesTheMissilesAndDefeatsTheVillainWithThemToResults()
    {
        var g = Started();
        g.Common.save.fightTutorialComplete = false;
        g.App.LoadLevel(6);
        StepUntil(() => g.Scene.TopScene is FightModeScene);
        var fight = (FightModeScene)g.Scene.TopScene;
        var villain = (Villain)Get(fight, "villain");
        var meter = (SegmentedLifeMeter)Get(fight, "villainLifeMeter");
        var world = (RaceWorld)Get(fight, "world");
        var thrown = new HashSet<RaceEntity>();
        var missiles = new HashSet<RaceEntity>();
        bool slowed = false;
        int duels = 0, behind = 0;

        Play(fight, 0.05f, player =>
        {
            thrown.UnionWith(world.Entities.OfType<Rock>());
            missiles.UnionWith(world.Entities.OfType<Missile>());
            slowed |= fight.timeScale < 1;
            // Each segment of the meter above the villain is one life.
            if (villain.health < villain.maxHealth)
                Assert.Equal(villain.health, meter.Children[0].Children.Sum(icon => icon.Children.Count(s => s.Visible)));
            bool duel = (string)Get(fight, "state") == FightModeScene.STATE_DUEL;
            if (duel) duels++;
            if (duel && villain.WorldZ < player.WorldZ + 400) behind++;
            return (duel ? villain : player.FindNearestPickup(2500), duel && player.IsPowerFull);
        });

        Assert.Equal(FightModeScene.STATE_END, Get(fight, "state"));
        Assert.True(duels > 0 && behind == 0, $"the villain kept ahead in the duels but for {behind} of {duels} frames");
        Assert.True(g.Common.save.fightTutorialComplete);
        Assert.True(slowed, "the tutorial slowed time when the missiles were ready");
        Assert.True(missiles.Count >= villain.maxHealth, $"{missiles.Count} missiles");
        Assert.NotEmpty(thrown); // the robot's attack animations threw rocks at their Spine events
        Assert.False(g.Common.save.levelProgress[6].locked);
    }

    [Fact]
    public void RocketFliesThroughTheHoopsAndIntoAnAsteroidAndLandsAtResults()
    {
        var g = Started();
        g.App.LoadLevel(5);
        StepUntil(() => g.Scene.TopScene is RocketModeScene);
        var rocket = (RocketModeScene)g.Scene.TopScene;
        var hoops = (List<Hoop>)Get(rocket, "hoops");
        var asteroids = (List<Obstacle>)Get(rocket, "obstacles");
        bool boosted = false;

        // Through the hoops, and into the asteroids on the way.
        Play(rocket, 0.1f, player =>
        {
            boosted |= player.Boost > 1;
            return (hoops.Where(h => h.Active).Concat<RaceEntity>(asteroids.Where(a => !a.Smashed))
                .Where(e => e.WorldZ > player.WorldZ).OrderBy(e => e.WorldZ).FirstOrDefault(), false);
        });

        Assert.True(hoops.Count(h => !h.Active) > hoops.Count / 2, $"{hoops.Count(h => !h.Active)} of {hoops.Count} hoops");
        Assert.True(boosted, "a boost hoop boosted the rocket");
        Assert.Contains(asteroids, a => a.Smashed);
        Assert.False(g.Common.save.levelProgress[5].locked);
    }

    [Fact]
    public void RocketToEarthRacesLunagirlFlyingAheadInViewToResults()
    {
        var g = Started();
        g.App.LoadLevel(36);
        StepUntil(() => g.Scene.TopScene is RocketModeSpecialScene);
        var special = (RocketModeSpecialScene)g.Scene.TopScene;
        var hoops = (List<Hoop>)Get(special, "hoops");
        var lunagirl = (Passive)Get(special, "lunagirl");
        var world = (RaceWorld)Get(special, "world");
        int ahead = 0, flying = 0;

        // She keeps the rocket's speed of the frame before: at a real frame rate that holds her ahead.
        Play(special, 1 / 60f, player =>
        {
            if (player.MaxSpeed > 0 && !(bool)Get(special, "gameover"))
            {
                flying++;
                if (lunagirl.WorldZ > player.WorldZ && world.ActiveEntities.Contains(lunagirl)) ahead++;
            }
            return (hoops.Where(h => h.Active && h.WorldZ > player.WorldZ).OrderBy(h => h.WorldZ).FirstOrDefault(), false);
        });

        Assert.True(flying > 50 && ahead == flying, $"lunagirl ahead and in view {ahead} of {flying} frames");
        Assert.True(hoops.Any(h => !h.Active), "a hoop was flown through");
    }

    /// <summary>
    /// Each frame the callback names what to steer toward and whether to fire; the arrow keys steer there and Enter,
    /// pressed and let go, fires. Ends on the results screen.
    /// </summary>
    static void Play(GameScene scene, float frame, Func<Player, (RaceEntity target, bool fire)> choose)
    {
        var g = Game.Instance;
        var player = (Player)Get(scene, "player");
        bool enter = false;
        // Stepped many times faster than real time, the one-shot sounds would pile up past the device's voices; they
        // are muted as the settings' sound button mutes them.
        bool sounding = !Audio.IsMute(Audio.MuteType.Sound);
        Audio.Mute(Audio.MuteType.Sound | Audio.MuteType.VO);
        try
        {
            for (int i = 0; i < 200 / frame && !(g.Scene.TopScene is ResultsScene); i++)
            {
                var (target, fire) = choose(player);
                float dx = target == null ? 0 : target.WorldX - player.WorldX;
                Hold(Left, dx < -30);
                Hold(Right, dx > 30);
                enter = fire && !enter; // a press, then its release, which is when Hud fires
                Hold(Enter, enter);
                Step(frame);
            }
        }
        finally
        {
            Hold(Left, false);
            Hold(Right, false);
            Hold(Enter, false);
            if (sounding) Audio.UnMute(Audio.MuteType.Sound | Audio.MuteType.VO);
        }
        Assert.IsType<ResultsScene>(g.Scene.TopScene);
    }

    // ---- the game, stepped, with keys faked under Xvfb ----

    const ulong Left = 0xff51, Right = 0xff53, Enter = 0xff0d; // X keysyms

    static readonly MethodInfo update = typeof(Microsoft.Xna.Framework.Game).GetMethod("Update", BindingFlags.NonPublic | BindingFlags.Instance);
    static TimeSpan total;

    /// <summary>The game loaded and its window focused, so it gets the faked keys.</summary>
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

    /// <summary>SDL's events go to MonoGame's key list as in its own loop, then the game updates.</summary>
    static void Step(float seconds)
    {
        var platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.Instance);
        platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(platform, null);
        var elapsed = TimeSpan.FromSeconds(seconds);
        total += elapsed;
        try { update.Invoke(Game.Instance, new object[] { new GameTime(total, elapsed) }); }
        catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); }
    }

    static void StepUntil(Func<bool> done)
    {
        for (int i = 0; i < 600 && !done(); i++) Step(0.1f);
        Assert.True(done(), "the game got there");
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

    static readonly HashSet<ulong> held = new HashSet<ulong>();
    static IntPtr display;

    static void Hold(ulong keysym, bool down)
    {
        if (down == held.Contains(keysym)) return;
        if (display == IntPtr.Zero) display = XOpenDisplay(null);
        XTestFakeKeyEvent(display, XKeysymToKeycode(display, keysym), down ? 1 : 0, 0);
        XSync(display, 0);
        if (down) held.Add(keysym); else held.Remove(keysym);
    }

    [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string name);
    [DllImport("libX11.so.6")] static extern int XSync(IntPtr display, int discard);
    [DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr display, ulong keysym);
    [DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, int isPress, ulong delay);
    [DllImport("libSDL2-2.0.so.0")] static extern void SDL_ShowWindow(IntPtr window);
    [DllImport("libSDL2-2.0.so.0")] static extern int SDL_SetWindowInputFocus(IntPtr window);
}
