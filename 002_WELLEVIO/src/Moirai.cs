/*
 * Forwards a boolean value stored under a string key to the engine; nothing is kept or checked on
 * the C# side.
 */
using System.Runtime.CompilerServices;

public class Moirai
{
    //=================================
    //             internal
    //=================================
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static void Internal_Moirai_SetValue(string key, bool value);

    public static void SetValue(string key, bool value)
    {
        Internal_Moirai_SetValue(key, value);
    }
}
