/// <summary>
/// Static wrapper that forwards a lens glare amount to the engine's native internal call
/// Internal_PostProcess_SetLensGlare.
/// </summary>
public class PostProcess
{
    public static void SetLensGlare(float amount)
    {
        Internal_PostProcess_SetLensGlare(amount);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern private static void Internal_PostProcess_SetLensGlare(float num);
}
