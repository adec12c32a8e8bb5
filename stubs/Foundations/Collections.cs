// Stand-in for the maker's foundation library (Intuit.Spc.Foundations, "Spcf"), which no registry serves:
// the collections that the OIP client calls, over the .NET ones.
using System.Collections;
using System.Collections.Generic;

namespace Intuit.Spc.Foundations.Portability.Collections
{
  public interface ISpcfIterator<T>
  {
    bool HasNext();
    T Next();
  }

  public class SpcfCollection<T> : IEnumerable<T>
  {
    protected readonly List<T> mItems;

    public SpcfCollection()
    {
      mItems = new List<T>();
    }

    public SpcfCollection(IEnumerable<T> items)
    {
      mItems = new List<T>(items);
    }

    public virtual int Size
    {
      get { return mItems.Count; }
    }

    /// <summary>An iterator over a snapshot of the items.</summary>
    public virtual ISpcfIterator<T> Iterator
    {
      get { return new SpcfIterator(mItems.ToArray()); }
    }

    public IEnumerator<T> GetEnumerator()
    {
      return mItems.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
      return GetEnumerator();
    }

    private class SpcfIterator : ISpcfIterator<T>
    {
      private readonly T[] mSnapshot;
      private int mNext;

      public SpcfIterator(T[] snapshot)
      {
        mSnapshot = snapshot;
      }

      public bool HasNext()
      {
        return mNext < mSnapshot.Length;
      }

      public T Next()
      {
        return mSnapshot[mNext++];
      }
    }
  }

  public class SpcfList<T> : SpcfCollection<T>
  {
    public virtual void Add(T item)
    {
      mItems.Add(item);
    }

    public virtual T this[int index]
    {
      get { return mItems[index]; }
    }

    public virtual bool Contains(T item)
    {
      return mItems.Contains(item);
    }

    public virtual void Clear()
    {
      mItems.Clear();
    }
  }

  public class SpcfArrayList<T> : SpcfList<T>
  {
    public static SpcfList<U> CreateInstance<U>()
    {
      return new SpcfArrayList<U>();
    }
  }

  public class SpcfMap<K, V>
  {
    private readonly Dictionary<K, V> mItems = new Dictionary<K, V>();

    /// <summary>Puts the value under the key, replacing any value there.</summary>
    public virtual void Add(K key, V value)
    {
      mItems[key] = value;
    }

    /// <summary>The value under the key, or the type's default (null) when absent.</summary>
    public virtual V GetItem(K key)
    {
      V value;
      return mItems.TryGetValue(key, out value) ? value : default(V);
    }

    public virtual bool ContainsKey(K key)
    {
      return mItems.ContainsKey(key);
    }

    public virtual int Size
    {
      get { return mItems.Count; }
    }

    public virtual SpcfCollection<K> KeyList
    {
      get { return new SpcfCollection<K>(mItems.Keys); }
    }
  }
}
