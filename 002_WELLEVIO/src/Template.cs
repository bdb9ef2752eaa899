/*
 * Abstract base for scripts attached to an engine entity, which is identified by the uint goId.
 * Constructing a subclass stores the id and adds the instance to its GameObject's allComponent
 * list, which GetComponent and HasComponent then search through the GameObject. Subclasses
 * override the empty virtual hooks for per-frame, fixed-step, trigger and collision events. The
 * other helpers pass goId, or an explicit entity id, straight to engine internal calls for
 * animation, physics, spawning and destruction.
 */
using System.Runtime.CompilerServices;

public abstract class Template
{
    #region InternalCalls

    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern void Internal_Destroy(uint e);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern void Internal_AnimatorSetValue(uint e, string condition, bool value);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern void Internal_AnimatorRestartAnimation(uint e);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern TextureAnchor Internal_AnimatorGetAnchor(uint e, uint anchorIndex);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern string Internal_AnimatorGetCurrentStateName(uint e);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern void Internal_PhysicsSetRigidBodyVelocity(uint e, ref Vector2 speed);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern Vector3 Internal_PhysicsGetRigidBodyVelocity(uint e);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern uint Internal_EntitySpawnPrefab(string prefabName);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern uint Internal_EntitySpawnPrefabSetParent(string prefabName, uint parent);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern uint Internal_EntitySpawnPrefab_Asset(PrefabAsset prefab);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern uint Internal_EntitySpawnPrefabSetParent_Asset(PrefabAsset prefab, uint parent);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern void Internal_PhysicsSetIsTrigger(uint e, bool isTrigger);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern bool Internal_PhysicsGetIsTrigger(uint e);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern bool Internal_PhysicsAddForce(uint e, ref Vector2 force);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern void Internal_PhysicsSetRadiusComponentCircleCollider(uint entity, float _radius);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern float Internal_PhysicsGetRadiusComponentCircleCollider(uint entity);
    [MethodImplAttribute(MethodImplOptions.InternalCall)]
    public static extern void Internal_PhysicsSetDragFactor(uint entity, float df);

    #endregion

    /// <summary>
    /// This is only the initial value; the constructor overwrites it with the entity id before any
    /// lookup uses it.
    /// </summary>
    public uint goId = 5000u;

    protected Template(uint e)
    {
        goId = e;
        // This must come after the goId assignment because gameObject looks the entity up by goId.
        // If GOList.GetGo returns null for e, this access throws a NullReferenceException.
        gameObject.allComponent.Add(this);
    }

    public GameObject gameObject
    {
        // Looked up through GOList on every access rather than cached, so transform and each
        // component helper repeat the lookup.
        get { return GOList.GetGo(goId); }
    }
    public Transform transform
    {
        get { return gameObject.transform; }
    }

    public virtual void Start() { }
    public virtual void Update() { }
    public virtual void FixedUpdate() { }
    /// <summary>
    /// The uint passed to these hooks has the same type as goId and can be given to the static
    /// GetComponent and HasComponent overloads.
    /// </summary>
    public virtual void OnTriggerEnter(uint other) { }
    public virtual void OnTriggerUpdate(uint other) { }
    public virtual void OnTriggerExit(uint other) { }
    public virtual void OnCollision(uint other) { }

    /// <summary>
    /// Destroys whatever entity id is passed, which need not be this component's own goId.
    /// </summary>
    public void Destroy(uint e)
    {
        Internal_Destroy(e);
    }

    protected void SetAnimatorValue(string condition, bool value)
    {
        Internal_AnimatorSetValue(goId, condition, value);
    }

    protected void RestartAnimatorAnimation()
    {
        Internal_AnimatorRestartAnimation(goId);
    }

    protected TextureAnchor GetAnimatorAnchor(uint anchorIndex)
    {
        return Internal_AnimatorGetAnchor(goId, anchorIndex);
    }

    public string GetAnimatorState()
    {
        return Internal_AnimatorGetCurrentStateName(goId);
    }

    public void SetRigidBodyVelocity(Vector2 speed)
    {
        Internal_PhysicsSetRigidBodyVelocity(goId, ref speed);
    }

    public Vector2 GetRigidBodyVelocity()
    {
        // The engine returns a Vector3, which is converted through the Vector2 constructor before
        // returning.
        return new Vector2(Internal_PhysicsGetRigidBodyVelocity(goId));
    }

    public T GetComponent<T>() where T : Template
    {
        return gameObject.GetComponent<T>();
    }

    public bool HasComponent<T>() where T : Template
    {
        return gameObject.HasComponent<T>();
    }

    public static bool HasComponent<T>(uint e) where T : Template
    {
        // The null-conditional turns a missing GameObject into null, and null == true is false, so
        // an unknown id returns false instead of throwing.
        return GOList.GetGo(e)?.HasComponent<T>() == true;
    }

    public static T GetComponent<T>(uint e) where T : Template
    {
        // Returns null when GOList has no GameObject for e.
        return GOList.GetGo(e)?.GetComponent<T>();
    }

    /// <summary>
    /// Spawns the named prefab with this entity as parent and returns the uint the engine reports.
    /// </summary>
    public uint InstantiateAsChild(string prefabName)
    {
        return Internal_EntitySpawnPrefabSetParent(prefabName, goId);
    }

    public static uint InstantiateAsChild(uint parent, string prefabName)
    {
        return Internal_EntitySpawnPrefabSetParent(prefabName, parent);
    }

    public static uint Instantiate(string prefabName)
    {
        return Internal_EntitySpawnPrefab(prefabName);
    }

    /// <summary>
    /// Works like the string overload, but identifies the prefab by a PrefabAsset passed by value.
    /// </summary>
    public uint InstantiateAsChild(PrefabAsset prefab)
    {
        return Internal_EntitySpawnPrefabSetParent_Asset(prefab, goId);
    }

    public static uint InstantiateAsChild(uint parent, PrefabAsset prefab)
    {
        return Internal_EntitySpawnPrefabSetParent_Asset(prefab, parent);
    }

    public static uint Instantiate(PrefabAsset prefab)
    {
        return Internal_EntitySpawnPrefab_Asset(prefab);
    }

    public void SetIsTrigger(bool isTrigger)
    {
        Internal_PhysicsSetIsTrigger(goId, isTrigger);
    }

    public bool GetIsTrigger()
    {
        return Internal_PhysicsGetIsTrigger(goId);
    }

    /// <summary>
    /// The force is passed by reference through to the engine, and the bool returned by the
    /// internal call is discarded.
    /// </summary>
    public void AddForce(ref Vector2 force)
    {
        Internal_PhysicsAddForce(goId, ref force);
    }

    /// <summary>
    /// This method and the two below act on the entity argument rather than goId, so they can
    /// change any entity's collider radius or drag.
    /// </summary>
    public void SetRadiusCircleCollider(uint entity, float _radius)
    {
        Internal_PhysicsSetRadiusComponentCircleCollider(entity, _radius);
    }

    public float GetRadiusCircleCollider(uint entity)
    {
        return Internal_PhysicsGetRadiusComponentCircleCollider(entity);
    }

    public void SetDragFactor(uint entity, float df)
    {
        Internal_PhysicsSetDragFactor(entity, df);
    }

}
