using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Xna.Framework;
using WELLEVIO;
using WELLEVIO.Core;
using Xunit;
using Game = WELLEVIO.Game;

// The game is one instance per process with one window, so no two tests run at the same time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The one game of the test process: started once as Program.Main's Run starts it, stepped frame by frame as MonoGame's
/// loop steps it (without its waiting for real time), and put back into one known state before and after each test that
/// plays it.
/// </summary>
static class GameRunner
{
    static bool started;
    static TimeSpan total;
    static readonly MethodInfo update = typeof(Microsoft.Xna.Framework.Game).GetMethod("DoUpdate", BindingFlags.NonPublic | BindingFlags.Instance);
    static readonly MethodInfo draw = typeof(Microsoft.Xna.Framework.Game).GetMethod("DoDraw", BindingFlags.NonPublic | BindingFlags.Instance);

    /// <summary>The scenes on top during that boot, in the order they came (each once).</summary>
    public static readonly List<Type> BootScenes = new List<Type>();

    public static BaseScene Top => Game.Instance.Scene.TopScene;

    /// <summary>
    /// Runs the game's first frame once (Initialize, LoadContent, one Update and Draw), then its frames until its content
    /// (one manifest item a frame, after the intro) has loaded and the title has faded in.
    /// </summary>
    public static Game Start()
    {
        if (!started)
        {
            started = true;
            // The game saves to $HOME/Documents/save_data.bin: the tests' game starts from a fresh save of its own.
            var home = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "wellevio-tests-" + Guid.NewGuid().ToString("N"));
            System.IO.Directory.CreateDirectory(home);
            Environment.SetEnvironmentVariable("HOME", home);
            Game.Instance.RunOneFrame();
            Until(() =>
            {
                if (Top != null && (BootScenes.Count == 0 || BootScenes[BootScenes.Count - 1] != Top.GetType()))
                    BootScenes.Add(Top.GetType());
                return Game.Instance.Common.config != null && Game.Instance.TransitionsContainer.Children.Count == 0;
            }, 200, 0.1f);
        }
        return Game.Instance;
    }

    /// <summary>
    /// One frame: SDL's events into MonoGame's input state (as its loop takes them in), Update, and with draw its Draw,
    /// after which InteractionManager hands the mouse to the drawn nodes.
    /// </summary>
    public static void Step(float seconds = 0.05f, bool drawn = false)
    {
        Input.Pump();
        var elapsed = TimeSpan.FromSeconds(seconds);
        total += elapsed;
        var time = new GameTime(total, elapsed);
        try
        {
            update.Invoke(Game.Instance, new object[] { time });
            if (drawn)
                draw.Invoke(Game.Instance, new object[] { time });
        }
        catch (TargetInvocationException e)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
        }
    }

    public static void Run(float seconds)
    {
        for (float t = 0; t < seconds; t += 0.05f)
            Step();
    }

    /// <summary>Steps until done, for at most the given game time.</summary>
    public static void Until(Func<bool> done, float seconds = 30, float frame = 0.05f)
    {
        for (int i = 0; i < seconds / frame && !done(); i++)
            Step(frame);
        Assert.True(done(), "stuck on " + Top);
    }

    /// <summary>
    /// The state each test that plays the game starts from and leaves: no key, button or pad held (and no pad attached),
    /// nothing muted, the save of a first start, and the title alone on screen, grown in, with no transition running.
    /// </summary>
    public static Game Reset()
    {
        var g = Start();
        Input.Release();
        Audio.UnMute(Audio.MuteType.All);
        g.Common.save = new SaveData();
        g.Common.save.SaveGame();
        g.Common.language = g.Common.save.language;
        g.Common.selectedCharacter = "catboy";
        g.Common.firstPlay = true;
        g.App.ShowSplashScene();
        Until(() => Top is SplashScene && g.Scene.View.Children.Count == 1 && g.TransitionsContainer.Children.Count == 0);
        Run(1.5f); // its buttons grow in
        return g;
    }

    public static object Field(object o, string name)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance);
            if (f != null)
                return f.GetValue(o);
        }
        throw new MissingFieldException(o.GetType().Name, name);
    }
}

/// <summary>A test that plays the game: it starts from GameRunner's known state and leaves the game in it.</summary>
public abstract class GameTest : IDisposable
{
    protected GameTest() => GameRunner.Reset();
    public virtual void Dispose() => GameRunner.Reset();
}
