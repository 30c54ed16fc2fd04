// Stand-in for the Android Support library v4 (Android.Support.V4.Util.LruCache): a cache of at most the size it
// is made with, the entries' sizes given by SizeOf (1 each unless overridden); putting past the limit evicts the
// least recently used.
using System;
using System.Collections.Generic;

namespace Android.Support.V4.Util
{
    public partial class LruCache : Java.Lang.Object
    {
        private readonly LinkedList<KeyValuePair<Java.Lang.Object, Java.Lang.Object>> _order =
            new LinkedList<KeyValuePair<Java.Lang.Object, Java.Lang.Object>>();
        private readonly Dictionary<Java.Lang.Object, LinkedListNode<KeyValuePair<Java.Lang.Object, Java.Lang.Object>>> _map =
            new Dictionary<Java.Lang.Object, LinkedListNode<KeyValuePair<Java.Lang.Object, Java.Lang.Object>>>();
        private readonly int _maxSize;
        private int _size;

        public LruCache(int maxSize) { _maxSize = maxSize; }

        protected virtual int SizeOf(Java.Lang.Object key, Java.Lang.Object value) { return 1; }

        public Java.Lang.Object Get(Java.Lang.Object key)
        {
            lock (_map)
            {
                LinkedListNode<KeyValuePair<Java.Lang.Object, Java.Lang.Object>> node;
                if (!_map.TryGetValue(key, out node)) return null;
                _order.Remove(node);
                _order.AddLast(node);
                return node.Value.Value;
            }
        }

        public Java.Lang.Object Put(Java.Lang.Object key, Java.Lang.Object value)
        {
            lock (_map)
            {
                // A null value is stored here; Android throws NullPointerException for a null key
                // or value.
                Java.Lang.Object previous = null;
                LinkedListNode<KeyValuePair<Java.Lang.Object, Java.Lang.Object>> node;
                if (_map.TryGetValue(key, out node))
                {
                    previous = node.Value.Value;
                    _size -= SizeOf(key, previous);
                    _order.Remove(node);
                }
                _map[key] = _order.AddLast(new KeyValuePair<Java.Lang.Object, Java.Lang.Object>(key, value));
                _size += SizeOf(key, value);
                while (_size > _maxSize && _order.Count > 0)
                {
                    var eldest = _order.First.Value;
                    _order.RemoveFirst();
                    // Evicted entries are dropped without notice; Android calls EntryRemoved for
                    // each one.
                    _map.Remove(eldest.Key);
                    _size -= SizeOf(eldest.Key, eldest.Value);
                }
                return previous;
            }
        }
    }
}
