/*
 * Static logging and debug-line helpers that forward to the engine. Log converts any value with
 * ToString, so a null reference argument throws before anything is logged. AddLine always sends a
 * colour whose four components are all 1.
 */
using System.Runtime.CompilerServices;

public class Debug
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    public extern static void Internal_DebugConsoleLog(string msg);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_DebugRemoveAllLines();
    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_DebugAddLine(Vector3 start, Vector3 end, Vector4 colour, float runTime);

    public static void Log<T>(T msg)
    {
        Internal_DebugConsoleLog(msg.ToString());
    }

    public static void RemoveAllLines()
    {
        Internal_DebugRemoveAllLines();
    }

    public static void AddLine(Vector3 start, Vector3 end, float runTime = 0.0f)
    {
        Internal_DebugAddLine(start, end, new Vector4(1.0f, 1.0f, 1.0f, 1.0f), runTime);
    }
}
