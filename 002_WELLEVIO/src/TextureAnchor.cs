/*
 * Plain data pairing a 2D position with an angle; no behaviour.
 */
using System.Runtime.CompilerServices;

public struct TextureAnchor
{
    public Vector2 position;
    public float angle;
}
