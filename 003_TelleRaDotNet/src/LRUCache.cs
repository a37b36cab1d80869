/*
 * Holds at most Capacity key/value pairs and evicts the least recently used one when full. A
 * dictionary maps each key to its node in a linked list ordered from least recent first to most
 * recent last, so no step scans the list. Both reads and writes move the touched entry to the end,
 * under a lock on the dictionary.
 */
using System.Collections.Generic;



namespace TelleRa.DotNet
{
    public class LRUCache<Key, Value>
    {
        private class LRUCacheItem<K, V>
        {
            public K key;
            public V value;

            public LRUCacheItem(K k, V v)
            {
                key = k;
                value = v;
            }
        }

        private int capacity;

        /// <summary>
        /// cacheMap and lruList always hold the same keys, and each change to one is paired with
        /// the other inside the same lock.
        /// </summary>
        private Dictionary<Key, LinkedListNode<LRUCacheItem<Key, Value>>> cacheMap = new Dictionary<Key, LinkedListNode<LRUCacheItem<Key, Value>>>();
        private LinkedList<LRUCacheItem<Key, Value>> lruList = new LinkedList<LRUCacheItem<Key, Value>>();




        public LRUCache(int Capacity)
        {
            capacity = Capacity;
        }



        public Value GetItem(Key KeyToGet, Value DefaultIfNotFound)
        {
            lock (cacheMap)
            {
                LinkedListNode<LRUCacheItem<Key, Value>> node;
                if (cacheMap.TryGetValue(KeyToGet, out node))
                {
                    Value value = node.Value.value;
                    lruList.Remove(node);
                    // A hit counts as a use, so the node moves to the end. A miss returns the
                    // caller's default and leaves the order unchanged.
                    lruList.AddLast(node);
                    return value;
                }

            }

            return (DefaultIfNotFound);

        }

        public void AddItem(Key KeyOfValue, Value ValueToAdd)
        {

            LRUCacheItem<Key, Value> cacheItem;
            LinkedListNode<LRUCacheItem<Key, Value>> node;
            lock (cacheMap)
            {
                // With a capacity of 0 or less, the cache is empty on the first add and
                // RemoveLeastUsed throws. Adding a key that already exists updates its value
                // and marks it as the most recently used.
                if (cacheMap.TryGetValue(KeyOfValue, out node))
                {
                    node.Value.value = ValueToAdd;
                    lruList.Remove(node);
                    lruList.AddLast(node);
                    return;
                }

                // Example with capacity 2: add A, add B, get A, then add C. B is now first in the
                // list, so B is evicted and the list becomes A, C.
                if (cacheMap.Count >= capacity)
                {
                    RemoveLeastUsed();
                }

                cacheItem = new LRUCacheItem<Key, Value>(KeyOfValue, ValueToAdd);
                node = new LinkedListNode<LRUCacheItem<Key, Value>>(cacheItem);
                lruList.AddLast(node);
                cacheMap.Add(KeyOfValue, node);
            }
        }

        private void RemoveLeastUsed()
        {
            LinkedListNode<LRUCacheItem<Key, Value>> node;
            // AddItem already holds this lock when it calls here; C# locks are reentrant, so
            // taking it again does not block.
            lock (cacheMap)
            {
                node = lruList.First;
                lruList.RemoveFirst();

                cacheMap.Remove(node.Value.key);
            }
        }
    }




}
