/*
 * Static facade over the engine's single camera: every property and method forwards to an internal
 * call, and no camera state is kept on the C# side. The position and rotation setters pass through
 * checkPosition and checkRotation. These forward a value only when all its components are finite
 * and otherwise drop it silently, leaving the camera unchanged. viewportSize, the panel settings,
 * perspective and the look-at point are passed straight through with no checks.
 */
using System.Runtime.CompilerServices;

public class Camera
{
	[MethodImpl(MethodImplOptions.InternalCall)]
	public extern static Vector3 Internal_CameraGetPosition();
	[MethodImpl(MethodImplOptions.InternalCall)]
	public extern static void Internal_CameraSetPosition(Vector3 other);

	[MethodImplAttribute(MethodImplOptions.InternalCall)]
    public extern static Vector2 Internal_CameraGetRotation();
	[MethodImpl(MethodImplOptions.InternalCall)]
	public extern static void Internal_CameraSetRotation(Vector2 other);

	[MethodImpl(MethodImplOptions.InternalCall)]
	public extern static float Internal_CameraGetViewportsize();
	[MethodImpl(MethodImplOptions.InternalCall)]
	public extern static void Internal_CameraSetViewportsize(float other);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_CameraSetPanelEnabled(bool other);
    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_CameraSetPanelSize(int write, float minX, float maxX, float minY, float maxY);
    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_CameraSetPanelWrite(int other);
   
    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_CameraSetPerspective(bool other);

    [MethodImpl(MethodImplOptions.InternalCall)]
    public extern static Vector3 Internal_CameraGetLookAt();


    public static Vector3 position
    {
        get
        {
            return Internal_CameraGetPosition();
        }
        set
        {
            // Routed through checkPosition, so a value with a NaN or infinite component is ignored
            // rather than applied.
            checkPosition(value);

        }
    }

    /// <summary>
    /// Forwards pos to the engine only if x, y and z are all finite. For example, (1, NaN, 0) fails
    /// the first condition and nothing happens: no exception and no log, so a caller can only
    /// notice the skipped write by reading position back.
    /// </summary>
    public static void checkPosition(Vector3 pos)
    {
        //Max Min vector
        if (!float.IsNaN(pos.x) && !float.IsNaN(pos.y) && !float.IsNaN(pos.z) &&
            !float.IsInfinity(pos.x) && !float.IsInfinity(pos.y) && !float.IsInfinity(pos.z) &&
            !float.IsPositiveInfinity(pos.x) && !float.IsPositiveInfinity(pos.y) && !float.IsPositiveInfinity(pos.z) &&
            !float.IsNegativeInfinity(pos.x) && !float.IsNegativeInfinity(pos.y) && !float.IsNegativeInfinity(pos.z))
        {
            Internal_CameraSetPosition(pos);
        }
    }

    public static Vector2 rotation
    {
        get
        {
            return Internal_CameraGetRotation();
        }
        set
        {
            checkRotation(value);
        }
    }

    public static void checkRotation(Vector2 pos)
    {
        // Same rule as checkPosition for two components: (0, infinity) is dropped, while (10, -45)
        // is applied.
        if (!float.IsNaN(pos.x) && !float.IsNaN(pos.y)
             && !float.IsInfinity(pos.x) && !float.IsInfinity(pos.y)
             && !float.IsPositiveInfinity(pos.x) && !float.IsPositiveInfinity(pos.y)
             && !float.IsNegativeInfinity(pos.x) && !float.IsNegativeInfinity(pos.y))
        {
            Internal_CameraSetRotation(pos);
        }
    }

    public static float viewportSize
    {
        get
        {
            return Internal_CameraGetViewportsize();
        }
        set
        {
            // No finite check here, so any float, NaN included, reaches the engine.
            Internal_CameraSetViewportsize(value);
        }
    }

    public static void SetPanelEnabled(bool other)
    {
        Internal_CameraSetPanelEnabled(other);
    }
    public static void SetPanelSize(int write, float minX, float maxX, float minY, float maxY)
    {
        Internal_CameraSetPanelSize(write, minX, maxX, minY, maxY);
    }
    public static void SetPanelWrite(int other)
    {
        Internal_CameraSetPanelWrite(other);
    }

    public static void SetPerspective(bool other)
    {
        Internal_CameraSetPerspective(other);
    }

    /// <summary>
    /// Read from the engine on each call; the look-at point has no setter.
    /// </summary>
    public static Vector3 GetLookAt()
    {
        return Internal_CameraGetLookAt();
    }
}
