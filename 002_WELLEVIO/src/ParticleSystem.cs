/*
 * Sets the direction of the particle emitter with entity id emitter by passing both values
 * straight to the engine.
 */
using System.Runtime.CompilerServices;

public static class ParticleSystem
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    extern static void Internal_ParticleSystemSetDirection(uint e, Vector3 direction);

    public static void SetDirection(uint emitter, Vector3 direction)
    {
        Internal_ParticleSystemSetDirection(emitter, direction);
    }
}
