/*
 * Per-entity handle whose only state is goId; every property and method is a live engine call
 * keyed by that id. Reads are never cached, and each write reaches the engine immediately.
 * position, rotation and scale address local values, while the global* properties use separate
 * internal calls. Parent, name and children queries return engine ids or strings rather than
 * GameObject or Transform objects.
 */
using System.Runtime.CompilerServices;

public class Transform
{
    /// <summary>
    /// Public and mutable: assigning a different id redirects every later call on this instance to
    /// that entity. GameObject's constructor sets it to the GameObject's own id.
    /// </summary>
    public uint goId;

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static Vector3 Internal_TransformGetLocalPosition(uint e);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static Vector3 Internal_TransformGetLocalScale(uint e);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static Vector3 Internal_TransformGetLocalRotation(uint e);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static Vector3 Internal_TransformGetGlobalPosition(uint e);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static Vector3 Internal_TransformGetGlobalScale(uint e);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static Vector3 Internal_TransformGetGlobalRotation(uint e);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static bool Internal_TransformGetActive(uint e);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static string Internal_TransformGetAllChildrenStr(uint e);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_TransformSetLocalPosition(uint e, Vector3 other);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_TransformSetLocalScale(uint e, Vector3 other);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_TransformSetLocalRotation(uint e, Vector3 other);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_TransformSetGlobalPosition(uint e, Vector3 other);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_TransformSetGlobalScale(uint e, Vector3 other);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_TransformSetGlobalRotation(uint e, Vector3 other);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_TransformSetActive(uint e, bool other);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static void Internal_TransformSetParent(uint e, uint parent, bool retain);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static uint Internal_TransformGetParent(uint e);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static bool Internal_TransformCheckName(uint e, string name);

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static string Internal_TransformGetName(uint e);

    public Transform(uint e)
    {
        goId = e;
    }

    /// <summary>
    /// Local value; globalPosition reads and writes through a separate internal call.
    /// </summary>
    public Vector3 position
    {
        get 
        {
            return Internal_TransformGetLocalPosition(goId);
        }
        set 
        {
            Internal_TransformSetLocalPosition(goId, value);
        }
    }
    
    public Vector3 rotation
    {
        get
        {
            return Internal_TransformGetLocalRotation(goId);
        }
        set
        {
            Internal_TransformSetLocalRotation(goId, value);
        }
    }

    public Vector3 scale
    {
        get 
        {
            return Internal_TransformGetLocalScale(goId);
        }
        set 
        {
            Internal_TransformSetLocalScale(goId, value);
        }
    }

    public Vector3 globalPosition
    {
        get 
        {
            return Internal_TransformGetGlobalPosition(goId);
        }
        set 
        { 
            Internal_TransformSetGlobalPosition(goId, value);
        }
    }

    public Vector3 globalRotation
    {
        get
        {
            return Internal_TransformGetGlobalRotation(goId);
        }
        set
        {
            Internal_TransformSetGlobalRotation(goId, value);
        }
    }

    public Vector3 globalScale
    {
        get 
        {
            return Internal_TransformGetGlobalScale(goId);
        }
        set 
        {
            Internal_TransformSetGlobalScale(goId, value);
        }
    }

    /// <summary>
    /// Stored in the engine only. Setting it does not touch GOList, so an inactive object stays
    /// registered and its components are still called by GOList's Start, Update and FixedUpdate
    /// loops.
    /// </summary>
    public bool isActive
    {
        get 
        {
            return Internal_TransformGetActive(goId);
        }
        set 
        {
            Internal_TransformSetActive(goId, value);
        }
    }

    public void SetParent(uint parent, bool retain)
    {
        Internal_TransformSetParent(goId, parent, retain);
    }

    /// <summary>
    /// Returns only an id; GOList.GetGo maps it to a registered GameObject, or to null.
    /// </summary>
    public uint GetParent()
    {
        return Internal_TransformGetParent(goId);
    }

    /// <summary>
    /// The comparison happens in the engine; GOList.FindGameObjectName relies on it.
    /// </summary>
    public bool IsSameName(string goName)
    {
        return Internal_TransformCheckName(goId, goName);
    }

    /// <summary>
    /// Static, so a name can be read for any entity id without constructing a Transform.
    /// </summary>
    public static string GetName(uint e)
    {
        return Internal_TransformGetName(e);
    }

    public string GetName()
    {
        return Internal_TransformGetName(goId);
    }

    public string GetAllChildrenStr()
    {
        // Returns the engine's string as is; no parsing happens here.
        return Internal_TransformGetAllChildrenStr(goId);
    }
}
