/*
 * Maps each key to a LinkedList of values so that one key can hold many values, on top of the base
 * Dictionary. Add creates a key's list the first time the key is used and appends to it after
 * that. Remove takes values out of a key's list and drops the key once that list is empty. Count
 * is replaced by the total number of stored values, and TryGetValue can copy a key's list into an
 * array.
 */
using System.Linq;

namespace System.Collections.Generic
{
    /// <summary>
    /// 提供允许一对多映射的字典
    /// </summary>
    /// <typeparam name="TKey">键的类型</typeparam>
    /// <typeparam name="TValue">值的类型</typeparam>
    public class MDictionary<TKey, TValue> : Dictionary<TKey, LinkedList<TValue>>
    {
        /// <summary>
        /// 获取存储的值的总数
        /// </summary>
        public new int Count
        {
            get
            {
                // Sums the sizes of all lists, so keys "a"→[1,2] and "b"→[3] give 3, while
                // base.Count gives 2. Because the property is hidden with new, a reference typed
                // as Dictionary still sees the key count.
                return
                    Values.Sum(n => n.Count);
            }
        }
        /// <summary>
        /// 移除指定键的值
        /// </summary>
        /// <param name="key">指定的键</param>
        /// <param name="value">被移除的值</param>
        public void Remove(TKey key, TValue value)
        {
            // The base indexer throws KeyNotFoundException for an absent key, so both Remove
            // overloads need an existing key.
            var list = base[key];
            // LinkedList.Remove takes out only the first equal value and does nothing if there is
            // none.
            list.Remove(value);
            // A key emptied here is dropped through the inherited Remove(TKey), so ContainsKey
            // then reports false for it.
            if (list.Count == 0)
                Remove(key);
        }
        /// <summary>
        /// 移除指定键的值
        /// </summary>
        /// <param name="key">指定的键</param>
        /// <param name="values">值组成的列表</param>
        public void Remove(TKey key, IList<TValue> values)
        {
            var list = base[key];
            foreach (var item in values)
            {
                // Each entry removes one occurrence, so a value listed twice in values removes two
                // occurrences.
                list.Remove(item);
            }
            if (list.Count == 0)
                Remove(key);
        }
        /// <summary>
        /// 向指定的键添加值
        /// </summary>
        /// <param name="key">指定的键</param>
        /// <param name="value">被添加的值</param>
        public void Add(TKey key, TValue value)
        {
            LinkedList<TValue> list;
            if (!ContainsKey(key))
            {
                list = new LinkedList<TValue>();
                base.Add(key, list);
            }
            else
                list = base[key];
            // Appends at the end, so values keep their insertion order and duplicates are kept.
            list.AddLast(value);
        }

        /// <summary>
        /// For a new key with an empty values list, this stores an empty list, so the key exists
        /// with zero values.
        /// </summary>
        public void Add(TKey key, IList<TValue> values)
        {
            LinkedList<TValue> list;
            if (!ContainsKey(key))
            {
                list = new LinkedList<TValue>(values);
                base.Add(key, list);
            }
            else
            {
                list = base[key];
                foreach (var item in values)
                {
                    list.AddLast(item);
                }
            }
            
        }

        /// <summary>
        /// Gives null when the key is absent and no bool result. A found list is copied by ToArray,
        /// so changing the array leaves the stored list as it was.
        /// </summary>
        public void TryGetValue(TKey key, out TValue[] value)
        {
            LinkedList<TValue> list;
            TryGetValue(key, out list);
            if (list != null)
                value = list.ToArray();
            else
                value = null;
        }
    }
}
