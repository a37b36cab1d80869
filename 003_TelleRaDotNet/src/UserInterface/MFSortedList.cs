using System;
using System.Collections.Generic;

namespace TelleRa.DotNet
{
    /// <summary>
    /// A list kept sorted by key, whose values can also be reached by position.
    /// </summary>
    public class MFSortedList<K, V> : IDisposable
    {
        private SortedList<K, V> items = new SortedList<K, V>();

        public int Count
        {
            get { return items.Count; }
        }

        public bool ContainsKey(K Key)
        {
            return items.ContainsKey(Key);
        }

        public void Add(K Key, V Value)
        {
            // Throws on a duplicate key; the indexer's setter adds or replaces instead.
            items.Add(Key, Value);
        }

        public bool Remove(K Key)
        {
            return items.Remove(Key);
        }

        public void Clear()
        {
            items.Clear();
        }

        public V this[K Key]
        {
            get { return items[Key]; }
            set { items[Key] = value; }
        }

        public V GetByIndex(int Index)
        {
            // Positions follow key order, from 0 to Count - 1.
            return items.Values[Index];
        }

        public K GetKeyByIndex(int Index)
        {
            return items.Keys[Index];
        }

        public IList<V> Values
        {
            // A live view: it follows later adds and removes, unlike List.
            get { return items.Values; }
        }

        /// <summary>
        /// A copy of the values in key order.
        /// </summary>
        public List<V> List
        {
            get { return new List<V>(items.Values); }
        }

        public IEnumerator<V> GetEnumerator()
        {
            return items.Values.GetEnumerator();
        }

        /// <summary>
        /// Only empties the list; the values themselves are not disposed.
        /// </summary>
        public void Dispose()
        {
            items.Clear();
        }
    }
}
