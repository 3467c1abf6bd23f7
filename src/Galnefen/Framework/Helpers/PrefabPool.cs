using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Reuses instances of prefab under this transform: Spawn takes a despawned instance or makes a
/// new one, Despawn deactivates it for reuse. A prefab placed as a child of the pool is a
/// template and is hidden. Global, since its users do not all import Galnefen.
/// </summary>
public class PrefabPool : MonoBehaviour
{
    public GameObject prefab;

    readonly List<GameObject> active = new List<GameObject>();
    readonly Stack<GameObject> inactive = new Stack<GameObject>();

    /// <summary>An active instance, placed after the other active ones; returns its T component.</summary>
    public T Spawn<T>()
    {
        if (prefab.activeSelf && IsTemplate())
        {
            prefab.SetActive(false);
        }

        GameObject instance = null;
        while (instance == null && inactive.Count > 0)
        {
            instance = inactive.Pop();
        }
        if (instance == null)
        {
            instance = Instantiate(prefab, transform, false);
        }

        instance.transform.SetAsLastSibling();
        instance.SetActive(true);
        active.Add(instance);
        return instance.GetComponent<T>();
    }

    bool IsTemplate()
    {
        for (var t = prefab.transform.parent; t != null; t = t.parent)
        {
            if (t == transform)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>The T component of every active instance, in spawn order.</summary>
    public List<T> GetAll<T>() => active.Where(x => x != null).Select(x => x.GetComponent<T>()).ToList();

    public void Despawn(Component component) => Despawn(component.gameObject);

    public void Despawn(GameObject instance)
    {
        if (!active.Remove(instance))
        {
            return;
        }
        instance.SetActive(false);
        inactive.Push(instance);
    }

    public void DespawnAll()
    {
        foreach (var instance in active.ToList())
        {
            Despawn(instance);
        }
    }
}
