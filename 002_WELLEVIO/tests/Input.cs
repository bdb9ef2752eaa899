using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Xunit;
using Game = WELLEVIO.Game;

/// <summary>
/// Input given to the game as a user gives it: the mouse and keys through X (XTest, under Xvfb) into SDL's event loop,
/// the pad as an SDL virtual game controller. Each change is waited for until MonoGame's own input state shows it.
/// </summary>
static class Input
{
    const string Sdl = "libSDL2-2.0.so.0";

    // The tests' SDL calls go to the very library MonoGame loaded through its FuncLoader (its Sdl.NativeLibrary: the
    // bundled runtimes/linux-x64/native copy on x64, the system's where that copy doesn't load). X11 and XTest are the
    // system's, as SDL's own X11 driver loads them.
    static Input()
    {
        NativeLibrary.SetDllImportResolver(typeof(Input).Assembly, (name, assembly, path) => name == Sdl
            ? (IntPtr)typeof(Microsoft.Xna.Framework.Game).Assembly.GetType("Sdl").GetField("NativeLibrary").GetValue(null)
            : IntPtr.Zero);
    }

    [DllImport("libX11.so.6")] static extern IntPtr XOpenDisplay(string name);
    [DllImport("libX11.so.6")] static extern int XSync(IntPtr display, int discard);
    [DllImport("libX11.so.6")] static extern byte XKeysymToKeycode(IntPtr display, ulong keysym);
    [DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr display, uint keycode, int isPress, ulong delay);
    [DllImport("libXtst.so.6")] static extern int XTestFakeMotionEvent(IntPtr display, int screen, int x, int y, ulong delay);
    [DllImport("libXtst.so.6")] static extern int XTestFakeButtonEvent(IntPtr display, uint button, int isPress, ulong delay);
    [DllImport(Sdl)] static extern void SDL_ShowWindow(IntPtr window);
    [DllImport(Sdl)] static extern void SDL_RaiseWindow(IntPtr window);
    [DllImport(Sdl)] static extern int SDL_SetWindowInputFocus(IntPtr window);
    [DllImport(Sdl)] static extern IntPtr SDL_GetKeyboardFocus();
    [DllImport(Sdl)] static extern int SDL_JoystickAttachVirtual(int type, int axes, int buttons, int hats);
    [DllImport(Sdl)] static extern int SDL_JoystickDetachVirtual(int index);
    [DllImport(Sdl)] static extern IntPtr SDL_JoystickOpen(int index);
    [DllImport(Sdl)] static extern void SDL_JoystickClose(IntPtr joystick);
    [DllImport(Sdl)] static extern int SDL_JoystickSetVirtualButton(IntPtr joystick, int button, byte value);

    static readonly Dictionary<Keys, ulong> keysyms = new Dictionary<Keys, ulong>
    {
        [Keys.Left] = 0xff51, [Keys.Up] = 0xff52, [Keys.Right] = 0xff53, [Keys.Down] = 0xff54,
        [Keys.Enter] = 0xff0d, [Keys.Escape] = 0xff1b, [Keys.Back] = 0xff08,
    };
    static readonly Dictionary<Buttons, int> padButtons = new Dictionary<Buttons, int> // SDL game controller buttons
    {
        [Buttons.A] = 0, [Buttons.B] = 1, [Buttons.DPadUp] = 11, [Buttons.DPadDown] = 12, [Buttons.DPadLeft] = 13, [Buttons.DPadRight] = 14,
    };

    static IntPtr display, pad;
    static int padIndex = -1;
    static readonly HashSet<Keys> keysDown = new HashSet<Keys>();
    static readonly HashSet<Buttons> padDown = new HashSet<Buttons>();
    static bool buttonDown;
    static object platform;
    static MethodInfo runLoop;

    /// <summary>SDL's pending events handled as in MonoGame's run loop (keys, window focus, pads, the mouse).</summary>
    public static void Pump()
    {
        if (display != IntPtr.Zero)
            XSync(display, 0);
        if (runLoop == null)
        {
            platform = typeof(Microsoft.Xna.Framework.Game).GetField("Platform", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Game.Instance);
            runLoop = platform.GetType().GetMethod("SdlRunLoop", BindingFlags.NonPublic | BindingFlags.Instance);
        }
        runLoop.Invoke(platform, null);
    }

    /// <summary>X delivers what it was sent on its own time: SDL takes it in until the game's input state shows it.</summary>
    static void Until(Func<bool> shown, string what)
    {
        var clock = Stopwatch.StartNew();
        Pump();
        while (!shown() && clock.ElapsedMilliseconds < 10000)
        {
            System.Threading.Thread.Sleep(1);
            Pump();
        }
        Assert.True(shown(), what + " did not reach the game");
    }

    /// <summary>The game's window shown and focused, as Run has it, so that X sends it the keys.</summary>
    static IntPtr Display()
    {
        if (display == IntPtr.Zero)
            display = XOpenDisplay(null);
        var window = Game.Instance.Window.Handle;
        if (SDL_GetKeyboardFocus() != window)
        {
            SDL_ShowWindow(window);
            SDL_RaiseWindow(window);
            SDL_SetWindowInputFocus(window);
            Until(() => SDL_GetKeyboardFocus() == window, "the window's focus");
        }
        return display;
    }

    /// <summary>The pointer to a point of the virtual screen, through the letterbox and the window's place on the screen.</summary>
    public static void MoveTo(Vector2 at)
    {
        var g = Game.Instance;
        Rectangle box = g.RendererBounds;
        var to = new Point(box.X + (int)(at.X * box.Width / g.VirtualScreenDimensions.Width), box.Y + (int)(at.Y * box.Height / g.VirtualScreenDimensions.Height));
        XTestFakeMotionEvent(Display(), -1, g.Window.ClientBounds.X + to.X, g.Window.ClientBounds.Y + to.Y, 0);
        Until(() => Mouse.GetState().Position == to, "the pointer at " + at);
    }

    static void Button(bool down)
    {
        XTestFakeButtonEvent(Display(), 1, down ? 1 : 0, 0);
        buttonDown = down;
        Until(() => (Mouse.GetState().LeftButton == ButtonState.Pressed) == down, "the left button " + (down ? "down" : "up"));
    }

    /// <summary>A left click at a virtual point: the pointer moves there, presses and lets go, each in a drawn frame.</summary>
    public static void Click(Vector2 at) => Drag(at, at, 0);

    /// <summary>Presses at one virtual point, moves to the other in a number of moves and lets go, each in a drawn frame.</summary>
    public static void Drag(Vector2 from, Vector2 to, int moves)
    {
        MoveTo(from);
        GameRunner.Step(drawn: true);
        Button(true);
        GameRunner.Step(drawn: true);
        for (int i = 1; i <= moves; i++)
        {
            MoveTo(Vector2.Lerp(from, to, i / (float)moves));
            GameRunner.Step(drawn: true);
        }
        Button(false);
        GameRunner.Step(drawn: true);
    }

    /// <summary>A click on the middle of a node (a field of owner, such as a scene's button).</summary>
    public static void Click(object owner, string node) => Click(((WELLEVIO.Node)GameRunner.Field(owner, node)).WorldMatrix.Translation);

    public static void Key(Keys key, bool down)
    {
        if (down == keysDown.Contains(key))
            return;
        XTestFakeKeyEvent(Display(), XKeysymToKeycode(Display(), keysyms[key]), down ? 1 : 0, 0);
        if (down) keysDown.Add(key); else keysDown.Remove(key);
        Until(() => Keyboard.GetState().IsKeyDown(key) == down, key + (down ? " down" : " up"));
    }

    /// <summary>A key pressed for a frame and let go for a frame.</summary>
    public static void Tap(Keys key)
    {
        Key(key, true);
        GameRunner.Step();
        Key(key, false);
        GameRunner.Step();
    }

    /// <summary>
    /// A button of the first pad, which the game reads: a virtual game controller, attached on first use.
    /// </summary>
    public static void Pad(Buttons button, bool down)
    {
        if (pad != IntPtr.Zero && down == padDown.Contains(button))
            return;
        if (pad == IntPtr.Zero)
        {
            padIndex = SDL_JoystickAttachVirtual(1, 6, 15, 0); // SDL_JOYSTICK_TYPE_GAMECONTROLLER
            pad = SDL_JoystickOpen(padIndex);
            Until(() => GamePad.GetState(PlayerIndex.One).IsConnected, "the pad");
        }
        SDL_JoystickSetVirtualButton(pad, padButtons[button], (byte)(down ? 1 : 0));
        if (down) padDown.Add(button); else padDown.Remove(button);
        Until(() => GamePad.GetState(PlayerIndex.One).IsButtonDown(button) == down, button + (down ? " down" : " up"));
    }

    public static void TapPad(Buttons button)
    {
        Pad(button, true);
        GameRunner.Step();
        Pad(button, false);
        GameRunner.Step();
    }

    /// <summary>Lets go of every key and button and detaches the pad.</summary>
    public static void Release()
    {
        foreach (var key in new List<Keys>(keysDown))
            Key(key, false);
        if (buttonDown)
            Button(false);
        if (pad != IntPtr.Zero)
        {
            padDown.Clear();
            SDL_JoystickClose(pad);
            SDL_JoystickDetachVirtual(padIndex);
            pad = IntPtr.Zero;
            Until(() => !GamePad.GetState(PlayerIndex.One).IsConnected, "the pad's removal");
        }
    }
}
