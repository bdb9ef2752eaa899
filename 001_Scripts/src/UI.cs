/*
 * Static wrappers around engine functions marked InternalCall, whose bodies the runtime host
 * supplies. Each call takes an entity id e and, for most, a widget index, and forwards them
 * unchanged. The wrappers add only small adaptations: a fixed index for SetScale, a
 * Vector3-to-Vector2 scale overload and discarding boolean results.
 */
using System;
using System.Runtime.CompilerServices;

public class UI
{
    /// <summary>
    /// These are declarations only; the host must register a native function under each name.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static Vector3 Internal_UI_WorldPosFromMousePos();
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static Vector3 Internal_UI_ScreenPosFromEntity(uint e);

    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static void Internal_UI_SetPosition(uint e, int index, Vector2 position);
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static void Internal_UI_SetScale(uint e, int index, Vector2 scale);
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static void Internal_UI_SetAlpha(uint e, int index, float alpha);

    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static void Internal_UIWidget_SetMin(uint e, int index, Vector2 value);
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static void Internal_UIWidget_SetMax(uint e, int index, Vector2 value);
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static void Internal_UIWidget_SetColor(uint e, int index, Vector4 col);
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static void Internal_UIWidget_SetPosition(uint e, int index, Vector2 position);
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static void Internal_UIWidget_SetScale(uint e, int index, Vector2 scale);
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static Vector3 Internal_UIWidget_GetPosition(uint e, int index);
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static Vector3 Internal_UIWidget_GetScale(uint e, int index);

    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static void Internal_UIWidget_SetCutoff(uint e, int index, float value);
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static void Internal_UIWidget_UpdateUniform(uint e, int index, string name, float value);

    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static bool Internal_UIisMouseOver (uint e);
    /// <summary>
    /// Returns bool, but the Widget_UpdateText wrapper discards the result.
    /// </summary>
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static bool Internal_UIWidget_UpdateText(uint e, int index, string name);

    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static bool Internal_UIWidget_UpdateCutoff(uint e, int index, float cutoff);

    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static void Internal_UI_UpdateDiffuse(uint e, int index, string val);
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static void Internal_UI_UpdateCutoff(uint e, int index, float cutoff);

    public static bool isMouseOver(uint e)
    {
        // Reports whether the mouse is over entity e, as decided by the host.
        return Internal_UIisMouseOver(e);
    }
    public static void Widget_UpdateText(uint e, int index, string name)
    {
        // The native bool result is dropped, so callers cannot tell what it reported.
        Internal_UIWidget_UpdateText(e, index, name);
    }

    public static void Widget_UpdateCutoff(uint e, int index, float cutoff)
    {
        // Goes through Internal_UIWidget_UpdateCutoff, which is a separate native from
        // Internal_UIWidget_SetCutoff and Internal_UI_UpdateCutoff.
        Internal_UIWidget_UpdateCutoff(e, index, cutoff);
    }

    public static void Widget_UpdateUniform(uint e, int index, string name, float value)
    {
        Internal_UIWidget_UpdateUniform(e, index, name, value);
    }

    public static void SetPosition(uint e, int index, Vector2 position)
    {
        Internal_UI_SetPosition(e, index, position);
    }

    public static void SetScale(uint e, Vector2 scale)
    {
        // Always writes index 0, so only index 0 of e can be scaled here; Widget_SetScale takes an
        // explicit index.
        Internal_UI_SetScale(e, 0, scale);
    }

    public static void SetAlpha(uint e, int index, float alpha)
    {
        Internal_UI_SetAlpha(e, index, alpha);
    }

    public static void Widget_SetMin(uint e, int index, Vector2 value)
    {
        Internal_UIWidget_SetMin(e, index, value);
    }

    public static void Widget_SetMax(uint e, int index, Vector2 value)
    {
        Internal_UIWidget_SetMax(e, index, value);
    }

    public static void Widget_SetColor(uint e, int index, Vector4 col)
    {
        Internal_UIWidget_SetColor(e, index, col);
    }
    public static void Widget_SetCutoff(uint e, int index, float value)
    {
        // Uses Internal_UIWidget_SetCutoff, which is distinct from both update variants.
        Internal_UIWidget_SetCutoff(e, index, value);
    }


    public static void Widget_SetPosition(uint e, int index, Vector2 position)
    {
        Internal_UIWidget_SetPosition(e, index, position);
    }
    public static void Widget_SetScale(uint e, int index, Vector2 scale)
    {
        Internal_UIWidget_SetScale(e, index, scale);
    }

    public static void Widget_SetScale(uint e, int index, Vector3 scale)
    {
        // Drops z; for example, (2, 3, 9) is sent as (2, 3).
        Vector2 s = new Vector2(scale.x, scale.y);
        Internal_UIWidget_SetScale(e, index, s);
    }

    public static Vector3 Widget_GetPosition(uint e, int index)
    {
        // The position comes back as a Vector3 even though the setters take a Vector2.
        return Internal_UIWidget_GetPosition(e, index);
    }

    public static Vector3 Widget_GetScale(uint e, int index)
    {
        return Internal_UIWidget_GetScale(e, index);
    }

    public static void UpdateTextureDiffuse(uint e, int index, string name)
    {
        // Passes the name string straight to the host as the diffuse value.
        Internal_UI_UpdateDiffuse(e, index, name);
    }

    public static void UpdateCutOff(uint e, int index, float cutoff)
    {
        // Calls Internal_UI_UpdateCutoff, the non-widget cutoff native.
        Internal_UI_UpdateCutoff(e, index, cutoff);
    }

    //Convert Entity Pos to Screen Pos
    public static Vector3 ScreenPosFromEntity(uint e)
    {
        return Internal_UI_ScreenPosFromEntity(e);
    }

    public static Vector3 WorldPosFromScreenPos()
    {
        // Takes no screen position; it always converts the current mouse position.
        return Internal_UI_WorldPosFromMousePos();
    }

}
