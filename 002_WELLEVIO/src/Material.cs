/*
 * Static wrappers that forward material edits for entity e and the given index to the engine: a
 * diffuse texture by name, a cut-off value and named shader uniforms. UpdateUniform is overloaded
 * on the value type, and the C# compiler picks the internal call from the argument's static type.
 * This lets the same uniform name be sent as a float, an int, or a 2-, 3- or 4-component vector.
 */
using System.Runtime.CompilerServices;

public class Material
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_Material_UpdateTextureDiffuse(uint e, int index, string name);
    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_Material_UpdateCutOff(uint e, int index, float cutoff);
    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_Material_UpdateUniform(uint e, int index, string name, float value);
    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_Material_UpdateUniformInt(uint e, int index, string name, int value);
    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_Material_UpdateUniformVec2(uint e, int index, string name, Vector2 value);
    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_Material_UpdateUniformVec3(uint e, int index, string name, Vector3 value);
    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_Material_UpdateUniformVec4(uint e, int index, string name, Vector4 value);

    public static void UpdateTextureDiffuse(uint e, int index, string name)
    {
        Internal_Material_UpdateTextureDiffuse(e, index, name);
    }

    public static void UpdateCutOff(uint e, int index, float cutoff)
    {
        Internal_Material_UpdateCutOff(e, index, cutoff);
    }

    /// <summary>
    /// A literal such as 0.5f selects this overload, but 1 selects the int overload below, so a
    /// whole-number float must be written as 1.0f to reach this one.
    /// </summary>
    public static void UpdateUniform(uint e, int index, string name, float value)
    {
        Internal_Material_UpdateUniform(e, index, name, value);
    }

    /// <summary>
    /// This overload passes the int argument to the int internal call,
    /// Internal_Material_UpdateUniformInt.
    /// </summary>
    public static void UpdateUniform(uint e, int index, string name, int value)
    {
        Internal_Material_UpdateUniformInt(e, index, name, value);
    }

    public static void UpdateUniform(uint e, int index, string name, Vector2 value)
    {
        Internal_Material_UpdateUniformVec2(e, index, name, value);
    }

    public static void UpdateUniform(uint e, int index, string name, Vector3 value)
    {
        Internal_Material_UpdateUniformVec3(e, index, name, value);
    }

    /// <summary>
    /// Four-component values go through their own internal call; no overload converts between
    /// vector sizes.
    /// </summary>
    public static void UpdateUniform(uint e, int index, string name, Vector4 value)
    {
        Internal_Material_UpdateUniformVec4(e, index, name, value);
    }
}
