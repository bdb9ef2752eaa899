/*
 * Reads frame timing from the engine and sets its time scale. Both properties call the engine on
 * every read, so nothing is cached here, and deltaTimeUnscaled uses a separate internal call from
 * deltaTime.
 */
using System.Runtime.CompilerServices;

public class Time
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static float Internal_TimeGetDeltaTime();

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static float Internal_TimeGetUnscaledDeltaTime();

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_TimeSetTimeScale(float scale);

    public static float deltaTime
    {
        get 
        {
            return Internal_TimeGetDeltaTime();
        }
    }

    public static float deltaTimeUnscaled
    {
        get
        {
            return Internal_TimeGetUnscaledDeltaTime();
        }
    }

    public static void SetTimeScale(float value)
    {
        Internal_TimeSetTimeScale(value);
    }
}
