using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Text;
using System_Extension_Library.System;
using Enumerable = System.Linq.Enumerable;

namespace System
{
    public static class ArrayOps
    {

        /// <summary>
        /// Builds a new array of both lengths: source[0..position), then every item of array, then
        /// the rest of source shifted right by array.Length. For example, {1,2,3} with {9,8} at
        /// position 1 gives {1,9,8,2,3}. A null source returns the array argument itself, not a
        /// copy.
        /// </summary>
        public static T[] Insert<T>(this T[] sourceArray, T[] array, int position)
        {
            if (sourceArray == null) return array;
            var sourceLength = sourceArray.Length;
            var length = array.Length;

            // A position past the end is clamped, so the call then behaves like Append.
            if (position > sourceLength)
                position = sourceLength;
            T[] newArray = new T[sourceLength + length];
            var i = 0;
            for (; i < position; i++)
                newArray[i] = sourceArray[i];
            for (var j = 0; j < length; j++)
            {
                // i carries on from the end of the copied prefix, so the inserted block lands
                // directly after it.
                newArray[i] = array[j];
                i++;
            }
            // Each remaining source item moves up by the inserted length to make room.
            for (var j = position; j < sourceLength; j++)
                newArray[j + length] = sourceArray[j];

            return newArray;
        }

        /// <summary>
        /// Single-item form of the insert above. For example, {1,2,3} with 9 at position 2 gives
        /// {1,2,9,3}. A null source yields a one-element array holding obj.
        /// </summary>
        public static T[] Insert<T>(this T[] sourceArray, T obj, int position)
        {
            if (sourceArray == null) return new T[] { obj };
            var sourceLength = sourceArray.Length;

            if (position > sourceLength) position = sourceLength;
            var newArray = new T[sourceLength + 1];
            var i = 0;
            for (; i < position; i++)
                newArray[i] = sourceArray[i];
            newArray[i] = obj;
            for (var j = position; j < sourceLength; j++)
                newArray[j + 1] = sourceArray[j];

            return newArray;
        }

        /// <summary>
        /// Returns a new array with source items first, then the items of array. A null source
        /// returns the array argument itself rather than a copy.
        /// </summary>
        public static T[] Append<T>(this T[] sourceArray, T[] array)
        {
            if (sourceArray == null) return array;
            int sourceLength = sourceArray.Length;
            int length = array.Length;
            var newArray = new T[sourceLength + length];
            var i = 0;
            for (; i < sourceLength; i++)
                newArray[i] = sourceArray[i];
            for (var j = 0; j < length; j++)
            {
                newArray[i] = array[j];
                i++;
            }
            return newArray;
        }

        /// <summary>
        /// Copies the source into an array one slot longer and puts obj in the last slot. A null
        /// source yields a one-element array.
        /// </summary>
        public static T[] AddLast<T>(this T[] sourceArray, T obj)
        {
            if (sourceArray == null) return new T[] { obj };
            var length = sourceArray.Length;
            var newArray = new T[length + 1];
            for (var i = 0; i < length; i++)
                newArray[i] = sourceArray[i];
            newArray[length] = obj;

            return newArray;
        }

        /// <summary>
        /// Copies each source item one slot to the right, so that slot 0 is free for obj. For
        /// example, {1,2} with 0 gives {0,1,2}.
        /// </summary>
        public static T[] AddFirst<T>(this T[] sourceArray, T obj)
        {
            if (sourceArray == null) return new T[] { obj };

            var length = sourceArray.Length;
            var newArray = new T[length + 1];
            var j = 1;
            for (var i = 0; i < length; i++)
            {
                newArray[j] = sourceArray[i];
                j++;
            }
            newArray[0] = obj;

            return newArray;
        }

        /// <summary>
        /// Compares item by item with the Equals of list1's items, after a count check that rejects
        /// lists of different length. Items of list1 must be non-null because Equals is called on
        /// them.
        /// </summary>
        public static bool Equals<T>(this IList<T> list1, IList<T> list2)
        {
            int count = list1.Count;
            if (count != list2.Count)
            {
                return false;
            }
            for (int i = 0; i < count; i++)
            {
                if (!list1[i].Equals(list2[i]))
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Collapses ascending values into runs where each value is the previous one plus 1. For
        /// example, {1,2,3,7,8,10} gives [1..3], [7..8] and [10..10]. A null or empty input returns
        /// null, not an empty array.
        /// </summary>
        public static Range<uint>[] ToRanges(this uint[] array)
        {
            if (array == null || array.Length == 0)
                return null;
            LinkedList<Range<uint>> rangeList = new LinkedList<Range<uint>>();

            // The constructor bounds are placeholders. LowerBound is set now, and UpperBound is
            // set when the run ends.
            Range<uint> range = new Range<uint>(0, uint.MaxValue);
            range.LowerBound = array[0];
            for (int i = 1; i < array.Length; i++)
            {
                // A repeated or non-consecutive value closes the current run and opens a new one.
                if (array[i] == array[i - 1] + 1)
                    continue;
                range.UpperBound = array[i - 1];
                rangeList.AddLast(range);
                range = new Range<uint>(0, uint.MaxValue);
                range.LowerBound = array[i];
            }
            // The last run is never closed inside the loop, so it is finished and added here.
            range.UpperBound = array[array.Length - 1];
            rangeList.AddLast(range);

            return rangeList.ToArray();
        }

        /// <summary>
        /// Descending counterpart of ToRanges. A run starts at its UpperBound and ends at its
        /// LowerBound. For example, {10,9,8,5,4} gives [8..10] and [4..5].
        /// </summary>
        public static Range<uint>[] ToRangesDesc(this uint[] array)
        {
            if (array == null || array.Length == 0)
                return null;
            LinkedList<Range<uint>> rangeList = new LinkedList<Range<uint>>();
            Range<uint> range = new Range<uint>(0, uint.MaxValue);
            range.UpperBound = array[0];
            for (int i = 1; i < array.Length; i++)
            {
                if (array[i] == array[i - 1] - 1)
                    continue;
                range.LowerBound = array[i - 1];
                rangeList.AddLast(range);
                range = new Range<uint>(0, uint.MaxValue);
                range.UpperBound = array[i];
            }
            range.LowerBound = array[array.Length - 1];
            rangeList.AddLast(range);
            return rangeList.ToArray();
        }

        /// <summary>
        /// Sorts in place with Array.Sort's default comparer and returns the same array instance,
        /// so calls can be chained.
        /// </summary>
        public static T[] Sort<T>(this T[] array)
        {
            Array.Sort(array);

            return array;
        }

        /// <summary>
        /// Copies every key into a new Dictionary sized to the source count. Values pass through
        /// converter, or become default(TNewValue) when no converter is given, which makes the
        /// result a key skeleton.
        /// </summary>
        public static Dictionary<TKey, TNewValue> NewDictionary<TKey, TOldValue, TNewValue>(this IDictionary<TKey, TOldValue> oldDict, Func<TOldValue, TNewValue> converter = null)
        {
            int count = oldDict.Count;
            var newDict = new Dictionary<TKey, TNewValue>(count);
            oldDict.ForEach(pair => newDict.Add(pair.Key, converter == null ? default(TNewValue) : converter(pair.Value)));

            return newDict;
        }

        /// <summary>
        /// Same copy as NewDictionary, but into a caller-chosen dictionary type that needs a
        /// parameterless constructor.
        /// </summary>
        public static IDictionary<TKey, TNewValue> NewDicionary<TKey, TOldValue, TNewValue, TNewDictionary>(this IDictionary<TKey, TOldValue> oldDict, Func<TOldValue, TNewValue> converter = null)
            where TNewDictionary : IDictionary<TKey, TNewValue>, new()
        {
            var count = oldDict.Count;
            var newDict = new TNewDictionary();
            oldDict.ForEach(pair => newDict.Add(pair.Key, converter == null ? default(TNewValue) : converter(pair.Value)));

            return newDict;
        }

        /// <summary>
        /// Calls action once for each item in enumeration order.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> collection, Action<T> action)
        {
            var enumerator = collection.GetEnumerator();
            while (enumerator.MoveNext())
                action(enumerator.Current);
        }

        /// <summary>
        /// Passes a zero-based running index alongside each item.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> collection, Action<int, T> action)
        {
            var i = 0;
            var enumerator = collection.GetEnumerator();
            while (enumerator.MoveNext())
                action(i++, enumerator.Current);
        }

        /// <summary>
        /// Stops at the first item for which action returns false. That item is still processed;
        /// later ones are not.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> collection, Func<T, bool> action)
        {
            var enumerator = collection.GetEnumerator();
            while (enumerator.MoveNext())
                if (!action(enumerator.Current)) break;
        }

        /// <summary>
        /// Indexed form that can stop early: it stops right after the first call that returns
        /// false.
        /// </summary>
        public static void ForEach<T>(this IEnumerable<T> collection, Func<int, T, bool> action)
        {
            var i = 0;
            var enumerator = collection.GetEnumerator();
            while (enumerator.MoveNext())
                if (!action(i++, enumerator.Current)) break;
        }

        /// <summary>
        /// Takes precedence over the IEnumerable overloads for lists. It uses the indexer instead
        /// of an enumerator, so action may add or remove items without an enumerator invalidation
        /// error.
        /// </summary>
        public static void ForEach<T>(this IList<T> list, Action<T> action)
        {
            var i = 0;
            for (; i < list.Count; i++) // Reevaluate the count when iterating.
                action(list[i]);
        }

        public static void ForEach<T>(this IList<T> list, Action<int, T> action)
        {
            int i = 0;
            for (; i < list.Count; i++) // Reevaluate the count when iterating.
                action(i, list[i]);
        }

        public static void ForEach<T>(this IList<T> list, Func<int, T, bool> action)
        {
            var i = 0;
            for (; i < list.Count; i++) // Reevaluate the count when iterating.
                if (!action(i, list[i]))
                    break;
        }

        public static void ForEach<T>(this IList<T> list, Func<T, bool> action)
        {
            var i = 0;
            for (; i < list.Count; i++) // Reevaluate the count when iterating.
                if (!action(list[i]))
                    break;
        }

        /// <summary>
        /// Thin wrapper over Array.IndexOf. It gives the first matching index, or -1 for a
        /// zero-based array that has no match.
        /// </summary>
        public static int IndexOf<T>(this Array arr, T obj)
        {
            return Array.IndexOf(arr, obj);
        }

        /// <summary>
        /// Like Equals above, but items match when CompareTo returns 0. Items that order as equal
        /// therefore count as equal even if Equals would disagree.
        /// </summary>
        public static bool EqualsList<T>(this IList<T> list1, IList<T> list2) where T : IComparable<T>
        {
            int count1 = list1.Count;
            if (count1 != list2.Count)
                return false;

            for (int i = 0; i < count1; i++)
                if (list1[i].CompareTo(list2[i]) != 0)
                    return false;
            return true;
        }

        /// <summary>
        /// Packs the bools from offset to the end into bytes, eight per byte. The first bool of
        /// each group goes to bit index 7 and the eighth to bit index 0.
        /// </summary>
        public static unsafe byte[] ToBytes(this bool[] boolArray, int offset = 0)
        {
            int len = boolArray.Length - offset;

            // A non-zero remainder means the last byte is only partly filled, so the count rounds
            // up. For example, 10 bools give (10 - 2) / 8 + 1 = 2 bytes.
            int doubleFloor = len % BinaryConst.BITS_PER_BYTE;
            if (doubleFloor == 0)
            {
                len /= BinaryConst.BITS_PER_BYTE;
            }
            else
            {
                len = ((len - len % BinaryConst.BITS_PER_BYTE) / BinaryConst.BITS_PER_BYTE) + 1;
            }

            var bytes = new byte[len];

            var byteIndex = 0;
            var boolIndex = offset;

            while (true)
            {
                // Pins the current byte so the pointer passed to SetBit stays valid while it
                // writes.
                fixed (byte* pByte = &bytes[byteIndex])
                {
                    // In the last byte, only the bools that remain are written, from bit 7
                    // downward; the lower bits stay 0 from allocation. With 10 bools from offset
                    // 0, byte 1 gets bools 8 and 9 in bits 7 and 6.
                    if (byteIndex == len - 1)
                    {
                        for (int i = 0; i < boolArray.Length - boolIndex; i++)
                        {
                            BitOperations.SetBit(pByte, 7 - i, boolArray[boolIndex + i]);
                        }
                        break;
                    }

                    // Full byte, unrolled: the bools at boolIndex through boolIndex + 7 map to
                    // bits 7 through 0.
                    BitOperations.SetBit(pByte, 7, boolArray[boolIndex]);
                    BitOperations.SetBit(pByte, 6, boolArray[boolIndex + 1]);
                    BitOperations.SetBit(pByte, 5, boolArray[boolIndex + 2]);
                    BitOperations.SetBit(pByte, 4, boolArray[boolIndex + 3]);
                    BitOperations.SetBit(pByte, 3, boolArray[boolIndex + 4]);
                    BitOperations.SetBit(pByte, 2, boolArray[boolIndex + 5]);
                    BitOperations.SetBit(pByte, 1, boolArray[boolIndex + 6]);
                    BitOperations.SetBit(pByte, 0, boolArray[boolIndex + 7]);
                }

                ++byteIndex;
                if (boolIndex == boolArray.Length - 1)
                    break;

                // Moves to the start of the next group of eight bools.
                boolIndex += 8;
            }
            return bytes;
        }

        /// <summary>
        /// Packs exactly length bools starting at offset, in the same bit order as the overload
        /// above. It throws ArgumentException when fewer than length bools follow offset.
        /// </summary>
        public static unsafe byte[] ToBytes(this bool[] boolArray, int offset, int length)
        {
            if (length > boolArray.Length - offset)
                throw new ArgumentException();
            var boolCount = length;
            var doubleFloor = boolCount % BinaryConst.BITS_PER_BYTE;
            if (doubleFloor == 0)
            {
                boolCount /= BinaryConst.BITS_PER_BYTE;
            }
            else
            {
                // Rounds up to whole bytes. For example, a length of 10 needs 2 bytes.
                boolCount = ((boolCount - boolCount % BinaryConst.BITS_PER_BYTE) / BinaryConst.BITS_PER_BYTE) + 1;
            }

            var bytes = new byte[boolCount];

            var byteIndex = 0;
            var boolIndex = offset;
            while (true)
            {
                fixed (byte* pByte = &bytes[byteIndex])
                {
                    if (byteIndex == boolCount - 1)
                    {
                        // length + offset - boolIndex is the number of bools left in the window.
                        // For offset 3 and length 10, byte 1 starts at boolIndex 11 and takes
                        // bools 11 and 12.
                        for (int i = 0; i < length + offset - boolIndex; i++)
                        {
                            BitOperations.SetBit(pByte, 7 - i, boolArray[boolIndex + i]);
                        }
                        break;
                    }
                    BitOperations.SetBit(pByte, 7, boolArray[boolIndex]);
                    BitOperations.SetBit(pByte, 6, boolArray[boolIndex + 1]);
                    BitOperations.SetBit(pByte, 5, boolArray[boolIndex + 2]);
                    BitOperations.SetBit(pByte, 4, boolArray[boolIndex + 3]);
                    BitOperations.SetBit(pByte, 3, boolArray[boolIndex + 4]);
                    BitOperations.SetBit(pByte, 2, boolArray[boolIndex + 5]);
                    BitOperations.SetBit(pByte, 1, boolArray[boolIndex + 6]);
                    BitOperations.SetBit(pByte, 0, boolArray[boolIndex + 7]);
                }
                ++byteIndex;
                if (boolIndex == offset + length - 1)
                    break;
                boolIndex += 8;
            }
            return bytes;
        }

        /// <summary>
        /// Writes value1 into one randomly chosen slot and value2 into every other slot, then
        /// returns the chosen slot. The list needs at least one element, because an empty list
        /// still gets slot 0.
        /// </summary>
        public static int RandomSet<T>(this IList<T> list, T value1, T value2)
        {
            var slot = RandomEx.GetRandom().Next(0, list.Count);

            list[slot] = value1;

            for (int i = 0; i < list.Count; i++)
                if (i != slot)
                    list[i] = value2;

            return slot;
        }

        /// <summary>
        /// ORs targetArray into sourceArray in place and returns the same sourceArray instance. It
        /// throws ArgumentException when the lengths differ.
        /// </summary>
        public static bool[] Or(this bool[] sourceArray, bool[] targetArray)
        {
            if (sourceArray.Length != targetArray.Length)
                throw new ArgumentException(GeneralResources.ArrayOperations_InvalidInputArrayLength);
            for (int i = 0; i < sourceArray.Length; i++)
            {
                sourceArray[i] |= targetArray[i];
            }
            return sourceArray;
        }

        /// <summary>
        /// ANDs targetArray into sourceArray in place and returns that same instance. Unequal
        /// lengths throw ArgumentException.
        /// </summary>
        public static bool[] And(this bool[] sourceArray, bool[] targetArray)
        {
            if (sourceArray.Length != targetArray.Length)
                throw new ArgumentException(GeneralResources.ArrayOperations_InvalidInputArrayLength);
            for (int i = 0; i < sourceArray.Length; i++)
            {
                sourceArray[i] = sourceArray[i] && targetArray[i];
            }
            return sourceArray;
        }

        /// <summary>
        /// Returns true for an empty array, since there is no true item to find.
        /// </summary>
        public static bool AllFalse(this bool[] booleanArray)
        {
            for (int i = 0; i < booleanArray.Length; i++)
            {
                if (booleanArray[i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true for an empty array, since there is no false item to find.
        /// </summary>
        public static bool AllTrue(this bool[] booleanArray)
        {
            for (int i = 0; i < booleanArray.Length; i++)
            {
                if (booleanArray[i] == false)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Returns true as soon as both a true and a false value have been seen. An empty or
        /// one-element array is never mixed.
        /// </summary>
        public static bool Mixed(this bool[] booleanArray)
        {
            var t = false;
            var f = false;
            for (int i = 0; i < booleanArray.Length; i++)
            {
                if (booleanArray[i])
                {
                    t = true;
                }
                else
                {
                    f = true;
                }

                if (t)
                {
                    if (f)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Starts from element 0, so the array must have at least one element. All items are
        /// visited; there is no early exit on false.
        /// </summary>
        public static bool And(this bool[] sourceArray)
        {
            var ret = sourceArray[0];

            for (int i = 1; i < sourceArray.Length; i++)
            {
                ret &= sourceArray[i];
            }

            return ret;
        }

        public static bool Or(this bool[] sourceArray)
        {
            var ret = sourceArray[0];

            // The !ret condition stops the scan at the first true value.
            for (int i = 1; !ret && i < sourceArray.Length; i++)
            {
                ret |= sourceArray[i];
            }

            return ret;
        }

        /// <summary>
        /// Wraps the two values in a Pair and enqueues it as one entry.
        /// </summary>
        public static void Enqueue<T1, T2>(this Queue<Pair<T1, T2>> queue, T1 value1, T2 value2)
        {
            queue.Enqueue(new Pair<T1, T2>(value1, value2));
        }

        /// <summary>
        /// Wraps the two values in a Pair and pushes it as one entry.
        /// </summary>
        public static void Push<T1, T2>(this Stack<Pair<T1, T2>> stack, T1 value1, T2 value2)
        {
            stack.Push(new Pair<T1, T2>(value1, value2));
        }

        /// <summary>
        /// Enqueues the values in argument order, so values[0] is dequeued first.
        /// </summary>
        public static void Enqueue<T>(this Queue<T> queue, params T[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                queue.Enqueue(values[i]);
            }
        }

        /// <summary>
        /// Removes count items from the front in queue order. Queue.Dequeue throws if the queue
        /// runs out, and items taken before that point stay removed.
        /// </summary>
        public static T[] Dequeue<T>(this Queue<T> queue, int count)
        {
            var arr = new T[count];
            for (int i = 0; i < count; i++)
            {
                arr[i] = queue.Dequeue();
            }
            return arr;
        }

        /// <summary>
        /// Pushes the values in argument order, so the last value ends up on top.
        /// </summary>
        public static void Push<T>(this Stack<T> stack, params T[] values)
        {
            for (int i = 0; i < values.Length; i++)
            {
                stack.Push(values[i]);
            }
        }

        /// <summary>
        /// arr[0] holds the former top, so after Push(a, b, c), Pop(3) gives {c, b, a}.
        /// </summary>
        public static T[] Pop<T>(this Stack<T> stack, int count)
        {
            var arr = new T[count];
            for (int i = 0; i < count; i++)
            {
                arr[i] = stack.Pop();
            }
            return arr;
        }

        /// <summary>
        /// Joins each item's ToString with separator, with none after the last item. An empty list
        /// gives an empty string.
        /// </summary>
        public static string ToEnumString<T>(this IList<T> list, Char separator)
        {
            var sb = new StringBuilder();
            for (var i = 0; i < list.Count; i++)
            {
                sb.Append(list[i].ToString());
                if (i != list.Count - 1)
                    sb.Append(separator);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Exposes the array through the typed IEnumerator&lt;long&gt; interface by wrapping it in
        /// a ListEnumerator.
        /// </summary>
        public static IEnumerator<long> GetGenericEnumerator(this long[] array)
        {
            return new ListEnumerator<long>(array);
        }

        /// <summary>
        /// Same wrapper as above for int arrays.
        /// </summary>
        public static IEnumerator<int> GetGenericEnumerator(this int[] array)
        {
            return new ListEnumerator<int>(array);
        }

        /// <summary>
        /// Same wrapper as above for short arrays.
        /// </summary>
        public static IEnumerator<short> GetGenericEnumerator(this short[] array)
        {
            return new ListEnumerator<short>(array);
        }

        /// <summary>
        /// Merge-walks two ascending sequences and writes each shared value once per matched pair.
        /// Both enumerators must already be on their first item, because Current is read before any
        /// MoveNext. For example, {1,1,2} and {1,2} give {1,2}.
        /// </summary>
        public static void IntersectAscArray<T>(IEnumerator<T> enum1, IEnumerator<T> enum2, IList<T> output)
          where T : IComparable
        {
            var m1 = true;
            var m2 = true;
            while (m1 && m2)
            {
                var diff = enum1.Current.CompareTo(enum2.Current);
                // The smaller side moves forward, because its value cannot occur in the other
                // sequence from here on.
                if (diff < 0)
                    m1 = enum1.MoveNext();
                else if (diff > 0)
                    m2 = enum2.MoveNext();
                else
                {
                    // On a match both sides advance, so one duplicate pairs with one duplicate.
                    output.Add(enum1.Current);
                    m1 = enum1.MoveNext();
                    m2 = enum2.MoveNext();
                }
            }
        }

        /// <summary>
        /// Descending counterpart of IntersectAscArray. The larger side advances, because the
        /// sequences fall toward smaller values. Both enumerators must already be positioned on
        /// their first item.
        /// </summary>
        public static void IntersectDesArray<T>(IEnumerator<T> enum1, IEnumerator<T> enum2, IList<T> output)
          where T : IComparable
        {
            var m1 = true;
            var m2 = true;
            while (m1 && m2)
            {
                var diff = enum1.Current.CompareTo(enum2.Current);
                if (diff > 0)
                    m1 = enum1.MoveNext();
                else if (diff < 0)
                    m2 = enum2.MoveNext();
                else
                {
                    output.Add(enum1.Current);
                    m1 = enum1.MoveNext();
                    m2 = enum2.MoveNext();
                }
            }
        }

        /// <summary>
        /// Writes items of enum1 that have no equal in enum2. The inputs are sorted ascending and
        /// the enumerators are already positioned on their first item. Once enum2 runs out, the
        /// rest of enum1 is written.
        /// </summary>
        public static void SubtractAscArray<T>(IEnumerator<T> enum1, IEnumerator<T> enum2, IList<T> output)
          where T : IComparable
        {
            var m1 = true;
            var m2 = true;
            while (m1)
            {
                // For example, {1,3,5} minus {3,4} writes 1, skips the matched 3, moves enum2 past
                // 4 until it is exhausted, then writes 5.
                var diff = m2 ? enum1.Current.CompareTo(enum2.Current) : -1;
                if (diff < 0)
                {
                    output.Add(enum1.Current);
                    m1 = enum1.MoveNext();
                }
                else if (diff > 0)
                {
                    m2 = enum2.MoveNext();
                }
                else
                {
                    // A match removes one copy only, so {2,2} minus {2} still gives {2}.
                    m1 = enum1.MoveNext();
                    m2 = enum2.MoveNext();
                }
            }
        }

        /// <summary>
        /// Descending counterpart of SubtractAscArray, with the same precondition that both
        /// enumerators are on their first item. The constant 1 used once enum2 is exhausted routes
        /// the remaining items of enum1 into the write branch.
        /// </summary>
        public static void SubtractDesArray<T>(IEnumerator<T> enum1, IEnumerator<T> enum2, IList<T> output)
          where T : IComparable
        {
            var m1 = true;
            var m2 = true;
            while (m1)
            {
                var diff = m2 ? enum1.Current.CompareTo(enum2.Current) : 1;
                if (diff > 0)
                {
                    output.Add(enum1.Current);
                    m1 = enum1.MoveNext();
                }
                else if (diff < 0)
                {
                    m2 = enum2.MoveNext();
                }
                else
                {
                    m1 = enum1.MoveNext();
                    m2 = enum2.MoveNext();
                }
            }
        }

        /// <summary>
        /// Fills length slots with the same string reference.
        /// </summary>
        public static string[] CreateStringArray(this string srcString, int length)
        {
            var arr = new string[length];
            for (int i = 0; i < length; i++)
            {
                arr[i] = srcString;
            }
            return arr;
        }

        /// <summary>
        /// Adds 1 to maxCount because Random.Next excludes its upper bound, making the count
        /// inclusive of maxCount. Each string comes from RandomEx.NextString with the given
        /// character and length bounds.
        /// </summary>
        public static string[] CreateRandomStringArray(char minChr, char maxChr, int minStringLen, int maxStringLen, int minCount, int maxCount)
        {
            var count = RandomEx.GetRandom().Next(minCount, maxCount + 1);
            var arr = new string[count];
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] = RandomEx.NextString(RandomEx.GetRandom(), minChr, maxChr, minStringLen, maxStringLen);
            }
            return arr;
        }

        /// <summary>
        /// Produces max - min + 1 values, counting up from min or down from max when desc is set.
        /// For example, (3, 6, true) gives {6,5,4,3}, and min == max gives one element. min &gt;
        /// max throws ArgumentException.
        /// </summary>
        public static long[] CreateConsecutiveIntegerArray(long min, long max, bool desc = false)
        {
            var index = 0;
            long[] arr;

            if (min <= max)
            {
                arr = new long[max - min + 1];
                if (desc)
                {
                    while (min <= max)
                        arr.SetValue(max--, index++);
                }
                else
                {
                    while (min <= max)
                        arr.SetValue(min++, index++);
                }
            }
            else
            {
                throw new ArgumentException("The first parameter of this method must be smaller than the second one.");
            }

            return arr;
        }

        /// <summary>
        /// Int form of the generator above with the same rules. For example, (2, 4) gives {2,3,4}.
        /// </summary>
        public static int[] CreateConsecutiveIntegerArray(int min, int max, bool desc = false)
        {
            var index = 0;
            int[] arr;

            if (min <= max)
            {
                arr = new int[max - min + 1];
                if (desc)
                {
                    while (min <= max)
                        arr.SetValue(max--, index++);
                }
                else
                {
                    while (min <= max)
                        arr.SetValue(min++, index++);
                }
            }
            else
            {
                throw new ArgumentException("The first parameter of this method must be smaller than the second one.");
            }

            return arr;
        }

        /// <summary>
        /// Draws every value from the full int range.
        /// </summary>
        public static int[] CreateRandomIntegerArray(int length)
        {
            return CreateRandomIntegerArray(int.MinValue, int.MaxValue, length);
        }

        /// <summary>
        /// The length is drawn in [minLength, maxLength), because Next excludes its upper bound.
        /// Both limits must be positive and minLength must be less than maxLength.
        /// </summary>
        public static int[] CreateRandomIntegerArray(int minLength, int maxLength)
        {
            if (minLength <= 0 || maxLength <= 0)
                throw new ArgumentOutOfRangeException(GeneralResources.General_PositiveValue);
            if (minLength >= maxLength)
                throw new ArgumentException(GeneralResources.General_InvalidMinMax);

            return CreateRandomIntegerArray(RandomEx.GetRandom().Next(minLength, maxLength));
        }

        public static int[] CreateRandomIntegerArray(int min, int max, int length)
        {
            if (min > max)
                throw new ArgumentOutOfRangeException(GeneralResources.General_InvalidMinMax);
            // Makes max inclusive for Next. For example, min 1 and max 6 call Next(1, 7) and yield
            // 1 to 6. int.MaxValue cannot be raised, so that one value is never drawn.
            if (max != int.MaxValue) max++;
            int[] arr = new int[length];
            while (length-- > 0)
                arr[length] = RandomEx.GetRandom().Next(min, max);
            return arr;
        }

        public static int[] CreateDistinctRandomIntegerArray(int length)
        {
            // Uses the whole int range with the hash-set strategy.
            return CreateDistinctRandomIntegerArray(int.MinValue, int.MaxValue, length, true);
        }

        public static int[] CreateDistinctRandomIntegerArray(int minLength, int maxLength)
        {
            if (minLength <= 0 || maxLength <= 0)
                throw new ArgumentOutOfRangeException(GeneralResources.General_PositiveValue);
            if (minLength >= maxLength)
                throw new ArgumentException(GeneralResources.General_InvalidMinMax);

            // The length is drawn in [minLength, maxLength) with the same checks as
            // CreateRandomIntegerArray, then filled from the full int range.
            return CreateDistinctRandomIntegerArray(RandomEx.GetRandom().Next(minLength, maxLength));
        }

        public static int[] CreateDistinctRandomIntegerArray(int min, int max, int length, bool useHashSet)
        {
            if (min > max)
                throw new ArgumentOutOfRangeException(GeneralResources.General_InvalidMinMax);
            if (max != int.MaxValue) max++;
            int[] arr = new int[length];
            // count is the number of values available in [min, max]. Asking for more distinct
            // values than that throws InvalidOperationException.
            var count = max - min;
            if (count >= 0 && count < length)
                throw new InvalidOperationException();
            // Rejection sampling: it redraws until it finds an unused value, so draws grow more
            // frequent as length nears count.
            if (useHashSet)
            {
                var hash = new HashSet<int>();
                while (length-- > 0)
                {
                    int random;
                    do
                    {
                        random = RandomEx.GetRandom().Next(min, max);
                    } while (hash.Contains(random));
                    hash.Add(random);
                    arr[length] = random;
                }
            }
            else
            {
                // The pool holds offsets 0..count-1. A cell still holding 0 stands for its own
                // index, so the pool never needs to be initialized.
                var source = new int[count];
                // max is reused to remember how many values were requested, since length is
                // consumed by the loop.
                max = length;
                //Initialize the random pool
                while (length-- > 0)
                {
                    //Pick a random cell in the array
                    var random = RandomEx.GetRandom().Next(0, count);
                    // Shrinking count retires the last live cell. Each of the four branches below
                    // swaps the chosen cell's value into that retired cell, resolving any 0 cell
                    // as its own index first.
                    count--;

                    //If the random cell contains 0, it has never been selected before
                    if (source[random] == 0)
                    {
                        //Choose a number that has never been picked and place it in the cell of the random number
                        if (source[count] == 0)
                        {
                            source[count] = random;
                            source[random] = count;
                        }
                        //If the last cell has already been selected, we just put its number in this one
                        else
                        {
                            source[random] = source[count];
                            source[count] = random;
                        }
                    }
                    //If the cell of the random number has been picked, we try to pick the number in the last cell
                    else if (source[count] == 0)
                    {
                        source[count] = source[random];
                        source[random] = count;
                    }
                    //If the last cell has a number, that this number is selected and that this cell is exchanged with the cell of the random number
                    else
                    {
                        var swap = source[random];
                        source[random] = source[count];
                        source[count] = swap;
                    }
                }
                // The picked offsets sit in the retired tail source[count..count+max). For
                // example, with min 0, max 2 and length 1, a draw of 0 leaves source[2] = 0 and
                // yields {0}.
                Array.Copy(source, count, arr, 0, max);
                // The pool holds offsets from min.
                for (int i = 0; i < max; i++) arr[i] += min;
            }

            return arr;
        }

        /// <summary>
        /// Fisher–Yates shuffle in place. k is drawn from [0, n) before n drops, so an item may
        /// stay where it is.
        /// </summary>
        public static void Randomize<T>(this IList<T> list)
        {
            int n = list.Count;
            while (n > 1)
            {
                var k = RandomEx.GetRandom().Next(0, n);
                n--;
                var t = list[n];
                list[n] = list[k];
                list[k] = t;
            }
        }

        /// <summary>
        /// count must be in 1..list.Count, otherwise ArgumentException or InvalidOperationException
        /// is thrown. A single pick indexes directly; larger picks generate distinct indexes in [0,
        /// Count - 1] and keep their generated order.
        /// </summary>
        public static T[] DistinctRandomPick<T>(this IList<T> list, int count, bool useHashSet)
        {
            if (count <= 0)
                throw new ArgumentException();
            if (count > list.Count)
                throw new InvalidOperationException();
            return count == 1 ? new[] { list[RandomEx.GetRandom().Next(0, list.Count)] } : list.Pick(CreateDistinctRandomIntegerArray(0, list.Count - 1, count, useHashSet));
        }

        /// <summary>
        /// Returns a uniformly chosen item. The list must not be empty.
        /// </summary>
        public static T RandomPick<T>(this IList<T> list)
        {
            return list[RandomEx.GetRandom().Next(0, list.Count)];
        }

        /// <summary>
        /// Gathers list[indexList[i]] for i from startIndex to the end of indexList, giving
        /// indexList.Count - startIndex items. Indexes may repeat; only the total is checked
        /// against list.Count.
        /// </summary>
        public static T[] Pick<T>(this IList<T> list, IList<int> indexList, int startIndex)
        {
            var count = indexList.Count - startIndex;
            if (count > list.Count) throw new InvalidOperationException();
            var cl = new T[count];
            var i = startIndex;
            var j = 0;
            while (i < indexList.Count)
            {
                cl[j] = list[indexList[i]];
                ++i; ++j;
            }
            return cl;
        }

        /// <summary>
        /// Returns the items at each index in indexList, in indexList order, with the same count
        /// check as the overload above.
        /// </summary>
        public static T[] Pick<T>(this IList<T> list, IList<int> indexList)
        {
            int count = indexList.Count;
            if (count > list.Count) throw new InvalidOperationException();

            var cl = new T[count];
            for (int i = 0; i < indexList.Count; i++)
            {
                cl[i] = list[indexList[i]];
            }
            return cl;
        }

        /// <summary>
        /// Copies count items starting at offset into a new array. The list indexer fails if the
        /// range runs past the end.
        /// </summary>
        public static T[] Sub<T>(this IList<T> list, int offset, int count)
        {
            var cl = new T[count];
            var i = 0;
            var j = offset;
            while (i < count)
            {
                cl[i] = list[j];
                ++i; ++j;
            }
            return cl;
        }

        /// <summary>
        /// Shifts the items after index left by one in place; the array keeps its length. For
        /// example, removing index 1 from {a,b,c,d} leaves {a,c,d,d}, and removing the last index
        /// sets it to default.
        /// </summary>
        public static void Remove<T>(this T[] array, int index)
        {
            var length = array.Length - 1;
            if (index == length) array[index] = default(T);
            for (var i = index; i < length; i++)
            {
                array[i] = array[i + 1];
            }
        }

        /// <summary>
        /// Shifts the items from index right by one in place, dropping the last item, then writes
        /// value. For example, inserting x at 1 into {a,b,c,d} gives {a,x,b,c}.
        /// </summary>
        public static void Insert<T>(this T[] array, int index, T value)
        {
            var length = array.Length - 1;
            if (index == length)
                array[index] = value;
            for (var i = length; i > index; i--)
            {
                array[i] = array[i - 1];
            }
            array[index] = value;
        }

        /// <summary>
        /// Fills the array from the last slot to the first with values from RandomEx.NextBoolean.
        /// </summary>
        public static bool[] CreateRandomBoolArray(int length)
        {
            var array = new bool[length];
            while (--length > -1)
                array[length] = RandomEx.NextBoolean(RandomEx.GetRandom());
            return array;
        }
    }
}
