/*
 * Global registry of GameObjects, held in the static allGo list that each GameObject constructor
 * appends itself to. The *All methods drive dispatch by walking every object and calling Start,
 * Update or FixedUpdate on each component in list order. The lookups scan the same list linearly
 * and return the first match or null. Start empties the list, dropping every registered object.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;



public class GOList
{
    public static List<GameObject> allGo = new List<GameObject>();

    public static void Start()
    {
        //Clear the list
        allGo.Clear();
    }

    /// <summary>
    /// The indexed loops re-read Count on each pass, so GameObjects or components appended during
    /// the walk are also visited in the same call.
    /// </summary>
    public static void StartAll()
    {
        // Call Start on all GOs
        for (int i = 0; i < allGo.Count; ++i)
        {
            GameObject go = allGo[i];
            for (int j = 0; j < go.allComponent.Count; ++j)
            {
                Template t = go.allComponent[j];
                t.Start();
            }
        }
    }

    public static void UpdateAll()
    {
        // Call Update on all GOs
        for (int i = 0; i < allGo.Count; ++i)
        {
            GameObject go = allGo[i];
            for (int j = 0; j < go.allComponent.Count; ++j)
            {
                Template t = go.allComponent[j];
                t.Update();
            }
        }
    }

    public static void FixedUpdateAll()
    {
        // Call FixedUpdate on all GOs
        for (int i = 0; i < allGo.Count; ++i)
        {
            GameObject go = allGo[i];
            for (int j = 0; j < go.allComponent.Count; ++j)
            {
                Template t = go.allComponent[j];
                t.FixedUpdate();
            }
        }
    }


    public static GameObject GetGo(uint goId)
    {
        foreach (GameObject go in allGo)
        {
            if (go.goId == goId)
            {
                return go;
            }
        }

        return null;
    }

    /// <summary>
    /// The first loop matches the exact type and the second also accepts subclasses. Either way the
    /// GameObject p is returned, so the result is the first object in list order holding any
    /// component assignable to T.
    /// </summary>
    public static GameObject GetGameObjectWithComponent<T>()
    {
        foreach (GameObject p in allGo)
        {
            foreach (Template t in p.allComponent)
            {
                if (t.GetType() == typeof(T))
                {
                    return p;
                }
            }

            foreach (Template t in p.allComponent)
            {
                if (t is T)
                {
                    return p;
                }
            }
        }

        return null;
    }

    public static List<GameObject> GetAllGameObjectWithComponent<T>()
    {
        List<GameObject> pList = new List<GameObject>();

        foreach (GameObject p in GOList.allGo)
        {
            foreach (Template t in p.allComponent)
            {
                // Exact type only, unlike GetGameObjectWithComponent: a component of a subclass of
                // T is not matched. The break adds each GameObject at most once, even when it has
                // several matching components.
                if (t.GetType() == typeof(T))
                {
                    pList.Add(p);
                    break;
                }
            }
        }
        return pList;
    }

    public static GameObject FindGameObjectName(string name)
    {
        foreach (GameObject p in allGo)
        {
            // The name is checked through each component's transform, so a GameObject with no
            // components is never found.
            foreach (Template t in p.allComponent)
            {
                if (t.transform.IsSameName(name))
                {
                    return p;
                }
            }
        }

        return null;
    }

    public static List<GameObject> FindAllGameObjectName(string name)
    {
        List<GameObject> pList = new List<GameObject>();

        foreach (GameObject p in allGo)
        {
            foreach (Template t in p.allComponent)
            {
                if (t.transform.IsSameName(name))
                {
                    pList.Add(p);
                    break;
                }
            }
        }

        return pList;
    }


    public static void RemoveGameObject(uint goId)
    {
        // Removes every entry with that id, so all duplicates registered under the same id are
        // removed.
        allGo.RemoveAll(g => g.goId == goId);
    }

}
