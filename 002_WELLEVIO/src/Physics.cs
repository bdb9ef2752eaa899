/*
 * Ray and sphere cast queries against the engine's physics, each returning a RayHit with the
 * entity hit, the hit point and an intersection time. Each query has one overload taking a single
 * CollisionLayer, sent as its int value, and one taking a raw uint mask. DidRayCastHit reduces a
 * ray cast to a bool.
 */
using System.Linq;
using System.Runtime.CompilerServices;

public class Physics
{
    /// <summary>
    /// The private fields have no setters, so their values come only from what an internal call
    /// returns. The implicit uint conversion lets a RayHit be compared or passed as its entity id.
    /// </summary>
    public struct RayHit
    {
        uint entity;
        Vector3 hitPoint;
        float interTime;

        public uint getEntity()
        {
            return entity;
        }

        public Vector3 getHitPoint()
        {
            return hitPoint;
        }

        public float getInterTime()
        {
            return interTime;
        }

        public static implicit operator uint(RayHit rh)
        {
            return rh.entity;
        }
    }

    public enum CollisionLayer
    {
        DEFAULT = 0,
        ENEMY = 1,
        THROWABLE = 2,
        ENEMYHITBOX = 3,
        DESTRUCTABLES = 4,
        LIGHTTRIGGERS = 5,
        PLAYER = 6, 
        /// <summary>
        /// Layers are sent by numeric value, so renumbering an entry changes which layer the engine
        /// receives.
        /// </summary>
        CL7 = 7,
    };
    [MethodImpl(MethodImplOptions.InternalCall)]
    public extern static RayHit Internal_PhysicsRayCast(Vector3 from, Vector3 to, bool hitTrigger, int layer);
    public static bool DidRayCastHit(Vector3 from, Vector3 to, bool hitTrigger = false, CollisionLayer layer = CollisionLayer.DEFAULT)
    {
        // The RayHit converts to its entity id, and any id other than 5000 counts as a hit.
        return Internal_PhysicsRayCast(from, to, hitTrigger, (int)layer) != 5000;
    }

    public static RayHit RayCast(Vector3 from, Vector3 to, bool hitTrigger = false, CollisionLayer layer = CollisionLayer.DEFAULT)
    {
        return Internal_PhysicsRayCast(from, to, hitTrigger, (int)layer);
    }

    [MethodImpl(MethodImplOptions.InternalCall)]
    public extern static RayHit Internal_PhysicsRayCastMask(Vector3 from, Vector3 to, bool hitTrigger, uint mask);
    public static RayHit RayCast(Vector3 from, Vector3 to, bool hitTrigger = false, uint mask = 0)
    {
        return Internal_PhysicsRayCastMask(from, to, hitTrigger, mask);
    }

    [MethodImpl(MethodImplOptions.InternalCall)]
    public extern static RayHit Internal_PhysicsSphereCast(Vector3 from, Vector3 to, float radius, bool hitTrigger, int layer);
    public static RayHit SphereCast(Vector3 from, Vector3 to, float radius, bool hitTrigger = false, CollisionLayer layer = CollisionLayer.DEFAULT)
    {
        return Internal_PhysicsSphereCast(from, to, radius, hitTrigger, (int)layer);
    }

    [MethodImpl(MethodImplOptions.InternalCall)]
    public extern static RayHit Internal_PhysicsSphereCastMask(Vector3 from, Vector3 to, float radius, bool hitTrigger, uint mask);
    public static RayHit SphereCast(Vector3 from, Vector3 to, float radius, bool hitTrigger = false, uint mask = 0)
    {
        return Internal_PhysicsSphereCastMask(from, to, radius, hitTrigger, mask);
    }
}
