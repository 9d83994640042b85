using System.Collections;
using System.Collections.Generic;

namespace System
{
    public static class BinaryConst
    {
        public const int BITS_PER_BYTE = 8;
    }

    public static class BitOperations
    {
        /// <summary>
        /// Sets (true) or clears (false) bit <paramref name="index"/> of the byte, 0 being the
        /// least significant.
        /// </summary>
        public static unsafe void SetBit(byte* b, int index, bool value)
        {
            if (value) *b = (byte)(*b | (1 << index));
            else *b = (byte)(*b & ~(1 << index));
        }
    }

    public static class MathEx
    {
        /// <summary>
        /// The value held within [min, max].
        /// </summary>
        public static int MinMax(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }
    }

    /// <summary>
    /// Walks count items of a list from start on, without copying them.
    /// </summary>
    public class ListEnumerator<T> : IEnumerator<T>, IEnumerable<T>
    {
        IList<T> _list;
        int _start, _end, _index;

        public ListEnumerator(IList<T> list)
            : this(list, 0, list.Count)
        {
        }

        public ListEnumerator(IList<T> list, int start, int count)
        {
            _list = list;
            _start = start;
            _end = start + count;
            _index = start - 1;
        }

        public T Current { get { return _list[_index]; } }

        object IEnumerator.Current { get { return Current; } }

        public bool MoveNext()
        {
            if (_index >= _end) return false;
            return ++_index < _end;
        }

        public void Reset()
        {
            _index = _start - 1;
        }

        public void Dispose()
        {
        }

        public IEnumerator<T> GetEnumerator()
        {
            return new ListEnumerator<T>(_list, _start, _end - _start);
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
