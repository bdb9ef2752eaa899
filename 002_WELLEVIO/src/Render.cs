/*
 * Static forwards to the engine for colouring. PaintArea takes a location, a three-component
 * colour and a distance, and PaintEntity colours one entity by id. The highlight setters take an
 * intensity or a four-component colour per entity. Nothing is validated or stored here.
 */
using System.Runtime.CompilerServices;

public class Render
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_Render_PaintArea(Vector3 location, Vector3 color, float distance);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_Render_SetHighlightIntensity(uint e, float other);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_Render_SetHighlightColor(uint e, Vector4 other);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_Render_PaintEntity(uint e, Vector3 other);


    public static void PaintArea(Vector3 location, Vector3 color, float distance)
    {
        Internal_Render_PaintArea(location, color, distance);
    }

    public static void PaintEntity(uint e, Vector3 color)
    {
        Internal_Render_PaintEntity(e, color);
    }

    public static void SetHighlightIntensity(uint e, float other)
    {
        Internal_Render_SetHighlightIntensity(e, other);
    }

    /// <summary>
    /// Takes a Vector4, unlike the Vector3 colours of PaintArea and PaintEntity.
    /// </summary>
    public static void SetHighlightColor(uint e, Vector4 other)
    {
        Internal_Render_SetHighlightColor(e, other);
    }
}
