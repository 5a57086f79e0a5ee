// Stand-in for BetterList<T> (NGUI): a growable list read by index or in a foreach, with its item
// count in size.
using System.Collections.Generic;

public class BetterList<T>
{
    private readonly List<T> m_items = new List<T>();

    public int size
    {
        get { return m_items.Count; }
    }

    public T this[int a_index]
    {
        get { return m_items[a_index]; }
    }

    public IEnumerator<T> GetEnumerator()
    {
        return m_items.GetEnumerator();
    }

    public void Add(T a_item)
    {
        m_items.Add(a_item);
    }

    public bool Remove(T a_item)
    {
        return m_items.Remove(a_item);
    }

    public bool Contains(T a_item)
    {
        return m_items.Contains(a_item);
    }

    public void Clear()
    {
        m_items.Clear();
    }
}
