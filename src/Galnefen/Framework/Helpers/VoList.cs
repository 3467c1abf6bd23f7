using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A list that raises onListChanged when items are added, inserted, set, removed or cleared (the
/// shop and a used-up consumable only set a slot). Global, like the other Vo types, since its
/// users do not all import Galnefen.
/// </summary>
public class VoList<T> : IList<T>, IReadOnlyList<T>
{
    readonly List<T> items;

    public event Action onListChanged;

    public VoList()
    {
        items = new List<T>();
    }

    public VoList(IEnumerable<T> collection)
    {
        items = new List<T>(collection);
    }

    public int Count => items.Count;
    public bool IsReadOnly => false;

    public T this[int index]
    {
        get => items[index];
        set
        {
            items[index] = value;
            NotifyChange();
        }
    }

    /// <summary>Raises onListChanged, for changes the list cannot see itself.</summary>
    public void NotifyChange() => onListChanged?.Invoke();

    public void Add(T item)
    {
        items.Add(item);
        NotifyChange();
    }

    public void AddRange(IEnumerable<T> collection)
    {
        items.AddRange(collection);
        NotifyChange();
    }

    public void Insert(int index, T item)
    {
        items.Insert(index, item);
        NotifyChange();
    }

    public bool Remove(T item)
    {
        bool removed = items.Remove(item);
        if (removed)
        {
            NotifyChange();
        }
        return removed;
    }

    public void RemoveAt(int index)
    {
        items.RemoveAt(index);
        NotifyChange();
    }

    public void Clear()
    {
        items.Clear();
        NotifyChange();
    }

    public int IndexOf(T item) => items.IndexOf(item);
    public bool Contains(T item) => items.Contains(item);
    public T[] ToArray() => items.ToArray();
    public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
    public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
    IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
}
