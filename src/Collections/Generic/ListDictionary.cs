using System;
using System.Linq;

namespace System.Collections.Generic {
    /// <summary>
    /// Dictionary kept as a linked list of pairs in insertion order. Every lookup walks the list,
    /// so cost grows with Count. A null key is allowed and matches only null.
    /// </summary>
    public class ListDictionary<TKey, TValue> : IDictionary<TKey, TValue> {
        LinkedList<KeyValuePair<TKey, TValue>> _list;

        public ListDictionary() {
            _list = new LinkedList<KeyValuePair<TKey, TValue>>();
        }

        public void Add(TKey key, TValue value) {
            if(ContainsKey(key))
                throw new InvalidOperationException(string.Format(global::System_Extension_Library.System.Collections.Generic.GenericResources.ERR_Common_KeyConflict, key));

            _list.AddLast(new KeyValuePair<TKey, TValue>(key, value));
        }

        public bool ContainsKey(TKey key) {
            for(var node = _list.First; node != null; node = node.Next) {
                // A stored null key matches only a null key. Otherwise the stored key's Equals
                // decides, so the lookup key may be null here without throwing.
                if(node.Value.Key == null ? key == null : node.Value.Key.Equals(key))
                    return true;
            }

            return false;
        }

        public ICollection<TKey> Keys {
            // ToArray returns a snapshot, so later adds or removes do not show up in a Keys result
            // already taken.
            get { return _list.Select(n => n.Key).ToArray(); }
        }

        public bool Remove(TKey key) {
            for(var node = _list.First; node != null; node = node.Next) {
                if(node.Value.Key == null ? key == null : node.Value.Key.Equals(key)) {
                    _list.Remove(node);
                    return true;
                }
            }

            return false;
        }

        public bool TryGetValue(TKey key, out TValue value) {
            for(var node = _list.First; node != null; node = node.Next) {
                if(node.Value.Key == null ? key == null : node.Value.Key.Equals(key)) {
                    value = node.Value.Value;
                    return true;
                }
            }

            value = default(TValue);
            return false;
        }

        public ICollection<TValue> Values {
            get { return _list.Select(n => n.Value).ToArray(); }
        }

        public TValue this[TKey key] {
            get {
                for(var node = _list.First; node != null; node = node.Next) {
                    if(node.Value.Key == null ? key == null : node.Value.Key.Equals(key))
                        return node.Value.Value;
                }

                throw new KeyNotFoundException();
            }
            set {
                for(var node = _list.First; node != null; node = node.Next) {
                    if(node.Value.Key == null ? key == null : node.Value.Key.Equals(key)) {
                        // KeyValuePair cannot be changed in place, so the node gets a new pair.
                        // The stored key and the node's position stay the same.
                        node.Value = new KeyValuePair<TKey, TValue>(node.Value.Key, value);
                        return;
                    }
                }

                // Unlike Add, setting a missing key appends it instead of throwing.
                _list.AddLast(new KeyValuePair<TKey, TValue>(key, value));
            }
        }

        public void Add(KeyValuePair<TKey, TValue> pair) {
            Add(pair.Key, pair.Value);
        }

        public void Clear() {
            _list.Clear();
        }

        public bool Contains(KeyValuePair<TKey, TValue> pair) {
            // Only the key is compared. The pair's value is ignored.
            return ContainsKey(pair.Key);
        }

        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex) {
            _list.CopyTo(array, arrayIndex);
        }

        public int Count {
            get { return _list.Count; }
        }

        public bool IsReadOnly {
            get { return false; }
        }

        public bool Remove(KeyValuePair<TKey, TValue> pair) {
            // This removes only a pair equal in both key and value, using KeyValuePair's default
            // equality.
            return _list.Remove(pair);
        }

        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator() {
            return _list.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return _list.GetEnumerator();
        }
    }
}
