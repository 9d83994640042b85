namespace System.Collections.Generic
{
    /// <summary>
    /// A node of a tree: its value, its parent and its children.
    /// </summary>
    public interface ITree<T>
    {
        T Value { get; set; }
        ITree<T> Parent { get; set; }
        IList<ITree<T>> Nodes { get; set; }
    }

    /// <summary>
    /// A node of a binary tree; Nodes holds the left and the right child.
    /// </summary>
    public interface IBinaryTree<T> : ITree<T>
    {
        IBinaryTree<T> LeftNode { get; set; }
        IBinaryTree<T> RightNode { get; set; }
    }

    /// <summary>
    /// The order in which a tree's nodes are walked.
    /// </summary>
    public enum TreeSearchMode
    {
        BreadthFirst,
        PreOrder,
        InOrder,
        PostOrder
    }

    [Flags]
    public enum SpecialPosition
    {
        NotSpecial = 0,
        First = 1,
        Last = 2
    }

    /// <summary>
    /// One item met in a walk: the item, its number in the walk (from 0) and whether it is the
    /// first or the last.
    /// </summary>
    public class TreeSearchItem<T>
    {
        public TreeSearchItem(T item, int orderNumber, SpecialPosition specialPosition, object argument)
        {
            Item = item;
            OrderNumber = orderNumber;
            SpecialPosition = specialPosition;
            Argument = argument;
        }

        public T Item { get; private set; }
        public int OrderNumber { get; private set; }
        public SpecialPosition SpecialPosition { get; private set; }
        public object Argument { get; private set; }
    }

    /// <summary>
    /// Walks of trees. A walk yields the null entries of a node's children too (a binary node
    /// always has two), so that two walks compare structure.
    /// </summary>
    public static class TreeEx
    {
        public static IEnumerator<ITree<T>> GetBreadthFirstEnumerator<T>(this ITree<T> tree)
        {
            var queue = new Queue<ITree<T>>();
            queue.Enqueue(tree);
            while (queue.Count > 0)
            {
                var node = queue.Dequeue();
                yield return node;
                var nodes = node == null ? null : node.Nodes;
                if (nodes != null)
                    foreach (var child in nodes)
                        queue.Enqueue(child);
            }
        }

        /// <summary>
        /// The walk of the given order; InOrder needs a binary tree.
        /// </summary>
        public static IEnumerator<ITree<T>> GetEnumerator<T>(this ITree<T> tree, TreeSearchMode mode)
        {
            switch (mode)
            {
                case TreeSearchMode.PreOrder: return new _preSearchEnumerator<T>(tree);
                case TreeSearchMode.PostOrder: return new _postSearchEnumerator<T>(tree);
                case TreeSearchMode.InOrder:
                    var binary = tree as IBinaryTree<T>;
                    if (binary == null) throw new ArgumentException(null, "tree");
                    return new _inSearchEnumerator<T>(binary);
                default: return tree.GetBreadthFirstEnumerator();
            }
        }

        /// <summary>
        /// The values of the nodes in the order of the walk, separated by ", ".
        /// </summary>
        public static string ToString<T>(this ITree<T> tree, TreeSearchMode mode)
        {
            var values = new List<string>();
            var e = tree.GetEnumerator(mode);
            while (e.MoveNext())
                if (e.Current != null) values.Add(Convert.ToString(e.Current.Value));
            return string.Join(", ", values);
        }
    }

    /// <summary>
    /// A dictionary that keeps few items in a list and moves them into a hash table once they
    /// grow past <see cref="ListLimit"/>.
    /// </summary>
    public class HybridDictionary<TKey, TValue>
    {
        const int ListLimit = 8;
        IDictionary<TKey, TValue> _dict = new ListDictionary<TKey, TValue>();

        public void Add(TKey key, TValue value)
        {
            if (_dict.Count == ListLimit && _dict is ListDictionary<TKey, TValue>)
                _dict = new Dictionary<TKey, TValue>(_dict);
            _dict.Add(key, value);
        }

        public bool Remove(TKey key) { return _dict.Remove(key); }
        public bool ContainsKey(TKey key) { return _dict.ContainsKey(key); }
        public bool TryGetValue(TKey key, out TValue value) { return _dict.TryGetValue(key, out value); }
        public TValue this[TKey key] { get { return _dict[key]; } set { _dict[key] = value; } }
        public int Count { get { return _dict.Count; } }
        public ICollection<TKey> Keys { get { return _dict.Keys; } }
        public ICollection<TValue> Values { get { return _dict.Values; } }
    }
}
