using System.Runtime.CompilerServices;

/// <summary>
/// Keyboard and mouse state as the engine reports it for the current frame.
/// </summary>
public class Input
{
    /// <summary>
    /// One code per key; the scripts spell some keys in more than one way, so those names share
    /// a value.
    /// </summary>
    public enum KeyCode
    {
        A = 65, D = 68, E = 69, F = 70, G = 71, H = 72, P = 80, S = 83, T = 84, W = 87, X = 88, Y = 89, Z = 90,
        KEY_I = 73, KEY_M = 77, KEY_N = 78, KEY_O = 79,
        SPACE = 32, Space = SPACE, KEY_SPACE = SPACE,
        ESCAPE = 256, Escape = ESCAPE, KEY_ESC = ESCAPE,
        KEY_ENTER = 257,
        KEY0 = 48, Num0 = KEY0,
        MOUSE_LEFT = 1000, MOUSE_BUTTON_LEFT = MOUSE_LEFT, LeftMouseButton = MOUSE_LEFT, MB_1 = MOUSE_LEFT,
        MOUSE_RIGHT = 1001,
    }

    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern bool Internal_InputGetKeyDown(int key);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern bool Internal_InputGetKeyDownTriggered(int key);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern bool Internal_InputGetKeyUpTriggered(int key);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern Vector2 Internal_InputGetMousePosNDC();
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    static extern Vector2 Internal_InputGetScreenCenter();

    /// <summary>
    /// True every frame the key is held.
    /// </summary>
    public static bool GetKeyDown(KeyCode key)
    {
        return Internal_InputGetKeyDown((int)key);
    }

    /// <summary>
    /// True only on the frame the key went down.
    /// </summary>
    public static bool GetKeyDownTriggered(KeyCode key)
    {
        return Internal_InputGetKeyDownTriggered((int)key);
    }

    /// <summary>
    /// True only on the frame the key was released.
    /// </summary>
    public static bool GetKeyUpTriggered(KeyCode key)
    {
        return Internal_InputGetKeyUpTriggered((int)key);
    }

    public static Vector2 GetMousePosNDC()
    {
        return Internal_InputGetMousePosNDC();
    }

    public static Vector2 GetScreenCenter()
    {
        return Internal_InputGetScreenCenter();
    }
}
