/*
 * Script-side handle for an engine entity, identified by an id and owning a Transform and a list
 * of Template components. Constructing one registers it in GOList.allGo. GetComponent and
 * HasComponent prefer an exact type match before falling back to subclasses.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;

public class GameObject
{
    public Transform transform;
    private uint mGoId = 5000;

    public List<Template> allComponent = new List<Template>();

    [MethodImpl(MethodImplOptions.InternalCall)]
    private extern static uint Internal_GameObjectGetChildByName(uint parent, string childName);

    public GameObject(uint e)
    {
        // Replaces the 5000 field default; the Transform gets the same id.
        mGoId = e;
        transform = new Transform(e);
        GOList.allGo.Add(this);
    }

    public uint goId
    {
        get
        {
            return mGoId;
        }
    }

    /// <summary>
    /// An exact match wins over list order. With components [Derived, Base],
    /// GetComponent&lt;Base&gt;() returns the Base instance, even though Derived comes first.
    /// </summary>
    public T GetComponent<T>() where T : Template
    {
        foreach (Template l in allComponent)
        {
            if (l.GetType() == typeof(T))
            {
                return (l as T);
            }
        }

        foreach (Template l in allComponent)
        {
            if (l is T)
            {
                return (l as T);
            }
        }

        return null;
    }

    public bool HasComponent<T>()
    {
        foreach (Template l in allComponent)
        {
            if (l.GetType() == typeof(T))
            {
                return true;
            }
        }

        foreach (Template l in allComponent)
        {
            if (l is T)
            {
                return true;
            }
        }

        return false;
    }

    public GameObject GetChildByName(string name)
    {
        // The engine resolves the name to an id; null is returned if no registered GameObject has
        // that id.
        uint childID = Internal_GameObjectGetChildByName(goId, name);

        foreach (GameObject go in GOList.allGo)
        {
            if (go.goId == childID)
            {
                return go;
            }
        }
        return null;
    }
}
