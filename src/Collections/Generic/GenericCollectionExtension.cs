using System;
using System.Collections.Generic;
using System.Linq;

namespace System.Collections.Generic
{
    public static class GenericCollectionExtension
    {
        /// <summary>
        /// Changes the key of dictionary.
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dict"></param>
        /// <param name="oldKey"></param>
        /// <param name="newKey"></param>
        public static void ChangeKey<TKey, TValue>(this Dictionary<TKey, TValue> dict, TKey oldKey, TKey newKey)
        {
            // Add runs before Remove so a missing old key or an existing new key throws before
            // anything changes; if both keys are equal, Add throws and the entry stays.
            dict.Add(newKey, dict[oldKey]);
            dict.Remove(oldKey);
        }

        /// <summary>
        /// Add a new range of items into current collection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="srcList"></param>
        /// <param name="list"></param>
        /// <param name="startIndex"></param>
        public static void AddRange<T>(this IList<T> srcList, IList<T> list, int startIndex)
        {
            // Copies from startIndex to the end of list; a start at or beyond Count adds nothing,
            // a negative start throws from the indexer.
            for (int i = startIndex; i < list.Count; i++)
            {
                //Add the loop item into srcList
                srcList.Add(list[i]);
            }
        }

        /// <summary>
        /// Add a new range of items into current collection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="srcList"></param>
        /// <param name="list"></param>
        /// <param name="startIndex"></param>
        /// <param name="count"></param>
        public static void AddRange<T>(this IList<T> srcList, IList<T> list, int startIndex, int count)
        {
            // end is exclusive, e.g. start 2 and count 3 copy items 2, 3 and 4; a range
            // past list.Count throws partway, leaving the earlier items already added.
            for (int i = startIndex, end = startIndex + count; i < end; i++)
            {
                //Add the loop item into srcList
                srcList.Add(list[i]);
            }
        }

        /// <summary>
        /// Remove the laster item in a collection.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="srcList"></param>
        public static void RemoveLast<T>(this IList<T> srcList)
        {
            // An empty list gives index -1, which RemoveAt rejects with an exception.
            srcList.RemoveAt(srcList.Count - 1);
        }

        /// <summary>
        /// 指示当前Hash几个中是否包含items中的一个或多个
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="hashSet"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public static bool ContainsAny<T>(this HashSet<T> hashSet, IList<T> items)
        {
            // Stops at the first match; an empty items list gives false.
            foreach (T item in items)
            {
                if (hashSet.Contains(item))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 指示当前Hash几个中是否包含items中的所有
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="hashSet"></param>
        /// <param name="items"></param>
        /// <returns></returns>
        public static bool ContainsAll<T>(this HashSet<T> hashSet, IList<T> items)
        {
            // Stops at the first miss; an empty items list gives true.
            foreach (T item in items)
            {
                if (!hashSet.Contains(item))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// 指示当前字典是否包含指定的键中的一个或多个
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="keys"></param>
        /// <returns></returns>
        public static bool ContainsAny<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IList<TKey> keys)
        {
            // Stops at the first key found; an empty keys list gives false.
            foreach (TKey key in keys)
            {
                if (dictionary.ContainsKey(key))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// 指示当前字典是否包含指定的键中的所有键
        /// </summary>
        /// <typeparam name="TKey"></typeparam>
        /// <typeparam name="TValue"></typeparam>
        /// <param name="dictionary"></param>
        /// <param name="keys"></param>
        /// <returns></returns>
        public static bool ContainsAll<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, IList<TKey> keys)
        {
            // Stops at the first missing key; an empty keys list gives true.
            foreach (TKey key in keys)
            {
                if (!dictionary.ContainsKey(key))
                    return false;
            }
            return true;
        }
    }
}
