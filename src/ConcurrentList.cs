using System.Collections.Generic;

/// <summary>
/// A List that can be used from several threads at once; every call takes the same lock.
/// </summary>
public class ConcurrentList<T>
{
    private readonly List<T> list = new List<T>();

    public int Count
    {
        get { lock (list) return list.Count; }
    }

    public T this[int index]
    {
        get { lock (list) return list[index]; }
    }

    public void Add(T item)
    {
        lock (list) list.Add(item);
    }

    public bool Remove(T item)
    {
        lock (list) return list.Remove(item);
    }

    public bool Contains(T item)
    {
        lock (list) return list.Contains(item);
    }
}
