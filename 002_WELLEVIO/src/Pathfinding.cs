/*
 * Wraps the engine's grid pathfinding. It builds a grid graph from a valid point, bounds and a
 * detail value, queries a path between two points as a Vector2 array, and tests whether a point is
 * valid on the grid.
 */
using System.Runtime.CompilerServices;

public class Pathfinding
{
    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static Vector2[] Internal_PathfindingGetPath(ref Vector2 start, ref Vector2 end);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_PathfindingMakeGridGraph(ref Vector2 validPoint, ref Vector2 min, ref Vector2 max, float detail);


    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static bool InternalPathfindingValidOnGrid(ref Vector2 v);


    public static Vector2[] GetPath(Vector2 start, Vector2 end)
    {
        // The refs point at this method's own parameters, so the caller's variables are never
        // reassigned.
        return Internal_PathfindingGetPath(ref start, ref end);
    }

    public static void MakeGridGraph(Vector2 validPoint, Vector2 min, Vector2 max, float detail)
    {
        Internal_PathfindingMakeGridGraph(ref validPoint, ref min, ref max, detail);
    }

    public static bool ValidOnGrid(Vector2 v)
    {
        return InternalPathfindingValidOnGrid(ref v);
    }
}
