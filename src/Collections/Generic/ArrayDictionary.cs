using System.Collections;
using System.Collections.Generic;
using System_Extension_Library.System.Collections.Generic;

namespace System.Collections.Generic
{
    /// <summary>Class representing array, with predefined length.</summary>
    /// <remarks><para>"length" is exclusive;</para></remarks>
    public class ArrayDictionary<TKey, TValue> : IDictionary<TKey, TValue>, IList<TValue>
    {
        /// <summary>Total number of element this ArrayDictionary can hold.</summary>
        public const int Capacity = 10;
        /// <summary>Constructor.</summary>
        public ArrayDictionary()
        {
            // The storage is fixed at Capacity slots for the object's lifetime; only _idx moves.
            this._keys = new TKey[Capacity];
            this._values = new TValue[Capacity];
            // _idx is the index of the last used slot; -1 means empty, and Count is _idx + 1.
            this._idx = -1;
        }
        /// <summary>Adds an element with the specified key and value into the dictionary.</summary>
        /// <param name="key">The key of the element to add.</param>
        /// <param name="value">The value of the element to add. The value can be null for reference types.</param>
        /// <exception cref="InvalidOperationException">An element with the same key already exists in the dictionary.</exception>
        public void Add(TKey key, TValue value)
        {
            // Full when the last slot, index 9, is taken. Keys are scanned linearly, and a
            // duplicate key throws instead of overwriting.
            if (_idx + 1 == Capacity)
            {
                throw new InvalidOperationException(
                    string.Format(GenericResources.ERR_ArrayDictionary_ExceedsCapacity, Capacity));
            }
            else if (ContainsKey(key))
                throw new InvalidOperationException(string.Format(GenericResources.ERR_Common_KeyConflict, key));
            _idx++;
            _keys[_idx] = key;
            _values[_idx] = value;
        }
        /// <summary>Determines whether the dictionary contains the specified value.</summary>
        /// <param name="key">The key to locate in the dictionary.</param>
        public bool ContainsKey(TKey key)
        {
            return !(this.IndexOf(key) == -1);
        }
        /// <summary>Gets a collection containing the keys in the dictionary.</summary>
        public ICollection<TKey> Keys
        {
            get { return _keys.Sub(0, _idx + 1); }
        }
        /// <summary>Finds the location of specified key.</summary>
        /// <param name="key">Key to look for.</param>
        public int IndexOf(TKey key)
        {
            // EqualityComparer<TKey>.Default also matches null keys, such as those added through
            // Add(TValue).
            for (int i = 0; i <= _idx; i++)
                if (EqualityComparer<TKey>.Default.Equals(_keys[i], key)) return i;
            return -1;
        }
        /// <summary>Removes the element with the specified key from the dictionary.</summary>
        /// <param name="key">The key of the element to remove.</param>
        /// <returns>true if the element is successfully found and removed; otherwise, false. 
        /// This method returns false if key is not found in the dictionary.</returns>
        public bool Remove(TKey key)
        {
            for (int i = 0; i <= _idx; i++)
                if (EqualityComparer<TKey>.Default.Equals(_keys[i], key))
                {
                    _keys.Remove(i);
                    _values.Remove(i);
                    // Shrinking _idx drops the last slot from the used range.
                    _idx--;
                    return true;
                }
            return false;
        }
        /// <summary>Gets the value associated with the specified key.</summary>
        /// <param name="key">The key whose value to get.</param>
        /// <param name="value">When this method returns, the value associated with the specified key, if the key 
        /// is found; otherwise, the default value for the type of the value parameter. This parameter is passed uninitialized.</param>
        /// <returns>true if the dictionary contains an element with the specified key; otherwise, false.</returns>
        public bool TryGetValue(TKey key, out TValue value)
        {
            int i = IndexOf(key);
            if (i != -1)
            {
                value = _values[i];
                return true;
            }
            value = default(TValue);
            return false;
        }
        /// <summary>Gets a collection containing the values in the dictionary.</summary>
        public ICollection<TValue> Values
        {
            get { return _values.Sub<TValue>(0, _idx + 1); }
        }
        /// <summary>Gets or sets the value associated with the specified key.</summary>
        /// <param name="key">The key of the value to get or set.</param>
        /// <returns>The value of the key/value pair at the specified index.</returns>
        /// <exception cref="KeyNotFoundException">The property is retrieved and key does not exist in the collection.</exception>
        public TValue this[TKey key]
        {
            get
            {
                for (int i = 0; i <= _idx; i++)
                    if (EqualityComparer<TKey>.Default.Equals(_keys[i], key)) return _values[i];
                throw new KeyNotFoundException(GenericResources.ERR_Common_KeyNotFound.Scan(key));
            }
            set
            {
                for (int i = 0; i <= _idx; i++)
                    if (EqualityComparer<TKey>.Default.Equals(_keys[i], key))
                    {
                        _values[i] = value;
                        return;
                    }
                Add(key, value);
            }
        }
        /// <summary>Adds an item to the dictionary.</summary>
        /// <param name="pair">The key-value pair to add to the dictionary.</param>
        public void Add(KeyValuePair<TKey, TValue> pair)
        {
            Add(pair.Key, pair.Value);
        }
        /// <summary>Clears this instance.</summary>
        public void Clear()
        {
            // Only the used range is reset. The old keys and values stay referenced in the arrays
            // until they are overwritten.
            _idx = -1;
        }
        /// <summary>Removes the specified pair.</summary>
        /// <param name="pair">The pair.</param>
        public bool Remove(KeyValuePair<TKey, TValue> pair)
        {
            var i = IndexOf(pair.Key);
            return i != -1 && EqualityComparer<TValue>.Default.Equals(_values[i], pair.Value) && Remove(pair.Key);
        }
        /// <summary>Copies the elements to an array, starting at a specified item in the ICollection{T}.</summary>
        /// <param name="array">The destination array.</param>
        /// <param name="arrayIndex">The zero-based index in the array at which copying begins.</param>
        public void CopyTo(KeyValuePair<TKey, TValue>[] array, int arrayIndex)
        {
            // The destination must have room for Count items starting at arrayIndex; no check is
            // made here.
            if (_idx == -1)
                return;
            for (int i = 0, j = arrayIndex; i <= _idx; i++, j++)
                array[j] = new KeyValuePair<TKey, TValue>(_keys[i], _values[i]);
        }
        /// <summary>Gets the number of items currently in the dictionary.</summary>
        public int Count { get { return _idx + 1; } }
        /// <summary>Whether the dictionary is read-only.</summary>
        public bool IsReadOnly { get { return false; } }
        /// <summary>Returns an enumerator that iterates through the collection.</summary>
        public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
        {
            // The array's generic enumerator is returned through the non-generic call, so the cast
            // succeeds.
            return (IEnumerator<KeyValuePair<TKey, TValue>>)((IEnumerable)this).GetEnumerator();
        }
        /// <summary>Returns an enumerator that iterates through the collection.</summary>
        /// <returns>An enumerator that iterates through the collection.</returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // This enumerates a snapshot, so changes made during enumeration are not seen.
            KeyValuePair<TKey, TValue>[] array = new KeyValuePair<TKey, TValue>[_idx + 1];
            for (int i = 0; i <= _idx; i++)
                array[i] = new KeyValuePair<TKey, TValue>(_keys[i], _values[i]);
            return ((IEnumerable<KeyValuePair<TKey, TValue>>)array).GetEnumerator();
        }
        /// <summary>Determines the index of a specific item in the IList.</summary>
        /// <param name="value">The value to look for in the IList.</param>
        public int IndexOf(TValue value)
        {
            for (int i = 0; i <= _idx; i++)
                if (EqualityComparer<TValue>.Default.Equals(_values[i], value)) return i;
            return -1;
        }
        /// <summary>Inserts an item to the IList at the specified index.</summary>
        /// <param name="value">The value to insert.</param>
        /// <param name="index">The zero-based index at which value should be inserted.</param>
        public void Insert(int index, TValue value)
        {
            // The value is stored under default(TKey), as Add(TValue) does.
            if (_idx + 1 == Capacity)
                throw new InvalidOperationException(string.Format(GenericResources.ERR_ArrayDictionary_ExceedsCapacity, Capacity));
            this._keys.Insert(index, default(TKey));
            this._values.Insert(index, value);
            _idx++;
        }
        /// <summary>Removes the IList item at the specified index.</summary>
        /// <param name="index">The zero-based index of the item to remove.</param>
        /// <exception cref="ArgumentException">Specified <paramref name="index"/> is larger than <see cref="_idx"/>.</exception>
        public void RemoveAt(int index)
        {
            // Only the upper bound is checked here.
            if (index > _idx)
                throw new ArgumentException(string.Format(GenericResources.ERR_ArrayDictionary_IndexOutOfBoundary, Count, index));
            _keys.Remove(index);
            _values.Remove(index);
            _idx--;
        }
        /// <summary>Gets or sets the element at the specified index.</summary>
        /// <value>The element at the specified index.</value>
        /// <param name="index">The zero-based index of the element to get or set.</param>
        /// <exception cref="ArgumentException">Specified <paramref name="index"/> is larger than <see cref="_idx"/>.</exception>
        public TValue this[int index] 
        { 
            get 
            {
                if (index > _idx)
                    throw new ArgumentException(string.Format(GenericResources.ERR_ArrayDictionary_IndexOutOfBoundary, Count, index));
                return _values[index];
            } 
            set 
            {
                if (index > _idx)
                    throw new ArgumentException(string.Format(GenericResources.ERR_ArrayDictionary_IndexOutOfBoundary, Count, index));
                _values[index] = value;
            } 
        }

        /// <summary>Adds an item to the ICollection.</summary>
        /// <param name="value">The object to add to the ICollection{VType}</param>
        /// <remarks>The object will be referenced as [default(TKey), <paramref name="value"/>].</remarks>
        public void Add(TValue value)
        {
            // Every value added this way uses the key default(TKey). A second such Add throws a
            // key conflict while the first is still present.
            Add(default(TKey), value);
        }
        /// <summary>Determines whether the ICollection contains a specific value.</summary>
        /// <param name="value">The object to locate in the IList.</param>
        /// <returns>True if the index of <paramref name="value"/> within current list is valid (i.e. not returning -1) and not larget than <see cref="_idx"/>; 
        /// otherwise false.</returns>
        /// <see cref="_idx"/>
        public bool Contains(TValue value)
        {
            var result = _values.IndexOf(value);
            // Slots beyond _idx can still hold stale values after Clear or Remove, so a match
            // there is ignored.
            if (result > -1 && result <= this._idx)
                return true;
            else
                return false;

        }
        /// <summary>Copies to array based on local segment.</summary>
        /// <remarks>Copy to <paramref name="array"/> based on _values[0,<see cref="_idx"/>], starting at the <paramref name="arrayIndex"/>.</remarks>
        public void CopyTo(TValue[] array, int arrayIndex)
        {
            // Copies exactly Count values; the destination needs that much room from arrayIndex.
            Array.Copy(this._values, 0, array, arrayIndex, this._idx + 1);
        }
        /// <summary>Removes a specific value from this instance.</summary>
        /// <param name="value">The object to locate to remove from current list.</param>
        public bool Remove(TValue value)
        {
            int index = _values.IndexOf(value);
            // As in Contains, a match in a stale slot beyond _idx does not count.
            if (index == -1 || index > this._idx) return false;
            this.RemoveAt(index);
            return true;
        }

        IEnumerator<TValue> IEnumerable<TValue>.GetEnumerator()
        {
            return this.Values.GetEnumerator();
        }

        public bool Contains(KeyValuePair<TKey, TValue> pair)
        {
            // Only the key is compared; the pair's value is ignored.
            return ContainsKey(pair.Key);
        }
        /// <summary>At least <see cref="Capacity"/> item should be maintained.</summary>
        TKey[] _keys;
        /// <summary>At least <see cref="Capacity"/> item should be maintained.</summary>
        TValue[] _values;
        /// <summary>Current used length of this instance;
        /// thus effectively used collection of data is [0, <see cref="_idx"/>].</summary>
        int _idx;
    }
}
