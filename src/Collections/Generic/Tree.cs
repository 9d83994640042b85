/*
 * Provides three tree node types. Tree<T> keeps its children in an ordered list. DictTree<TKey,
 * TValue> keeps them in a dictionary keyed by each child's key, and can walk, test and build key
 * paths. BinaryTree<T> holds at most a left and a right child. In each type the Parent setter
 * first asks the old parent to remove the node and throws if that fails, so a node leaves its old
 * parent's collection before its link changes. Equality and enumeration rely on TreeEx's
 * breadth-first enumerator, and _dictTreeEnumerator casts the enumerated items back to DictTree.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using System.Diagnostics.Contracts;

namespace System.Collections.Generic
{
    /// <summary>
    /// 树形结构
    /// </summary>
    /// <typeparam name="T">值类型</typeparam>
    [DebuggerDisplay("Value = {Value}")]
    public class Tree<T> : ITree<T>
    {
        /// <summary>
        /// Back-reference, null for a root; AddNode and RemoveNode write it directly, everything
        /// else goes through the Parent setter.
        /// </summary>
        Tree<T> _parent;//父级
        /// <summary>
        /// Stays null until Nodes is set or AddNode is called, so the Nodes getter returns null for
        /// a node that never had children.
        /// </summary>
        List<Tree<T>> _children;//子级
        /// <summary>
        /// 数据值
        /// </summary>
        public T Value { get; set; }
        /// <summary>
        /// 该对象的父级
        /// </summary>
        /// <remarks>允许空值</remarks>
        public Tree<T> Parent
        {
            get { return _parent; }
            set
            {
                // Only the link changes here; this node is not added to value's children, which
                // AddNode and the Nodes setter take care of. Assigning the current parent again
                // does nothing.
                if (_parent != value)
                {
                    // RemoveNode returns false when this node is not in the old parent's list; the
                    // setter then throws and keeps the old link.
                    if (_parent == null || _parent.RemoveNode(this))
                    {
                        _parent = value;
                    }
                    else
                    {
                        throw new InvalidOperationException();
                    }
                }
            }
        }

        /// <summary>
        /// Two trees are equal when TreeEx's breadth-first enumerator yields the same number of
        /// nodes from each and the values match pair by pair; only values are compared, so the
        /// nodes' links count only through the order in which they are yielded.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as Tree<T>;
            if (other == null)
            {
                return false;
            }

            // Reference check, since no == operator is declared for Tree<T>; a tree equals itself
            // without being walked.
            if (this == other)
            {
                return true;
            }
            var thisNodes = TreeEx.GetBreadthFirstEnumerator<T>(this);
            var otherNodes = TreeEx.GetBreadthFirstEnumerator<T>(other);

            while (thisNodes.MoveNext())
            {
                if (otherNodes.MoveNext())
                {
                    var node = thisNodes.Current;
                    var otherNode = otherNodes.Current;

                    var nodeIsNull = node == null;
                    var otherIsNull = otherNode == null;

                    // A null entry on one side only means the trees differ; two nulls count as a
                    // match.
                    if (nodeIsNull != otherIsNull)
                    {
                        return false;
                    }

                    if (!nodeIsNull)
                    {
                        var value = node.Value;
                        var otherValue = otherNode.Value;

                        var valueIsNull = value == null;
                        var otherValueIsNull = otherValue == null;

                        // Values are null-checked before Equals is called on them, and two null
                        // values match; for example 1 and 1 pass, while 1 and null fail.
                        if (valueIsNull != otherValueIsNull || (!valueIsNull && !value.Equals(otherValue)))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    // This tree still has nodes after the other one is used up.
                    return false;
                }
            }

            // The other tree has nodes left after this one ended, so the two differ in size.
            if (otherNodes.MoveNext())
                return false;

            return true;
        }

        /// <summary>
        /// 子级节点集合
        /// </summary>
        /// <remarks>允许空值</remarks>
        public IList<Tree<T>> Nodes
        {
            // Returns the live list itself; adding to it directly does not set the added node's
            // Parent.
            get { return _children; }
            set
            {
                // The list is created on first use, so after any set the getter returns a list,
                // empty for a null or empty value.
                if (_children == null)
                {
                    _children = new List<Tree<T>>();
                }
                else
                {
                    // Old children leave the list here; Clear does not touch their own Parent
                    // links.
                    _children.Clear();
                }
                if (value != null && value.Count > 0)
                {
                    // Null entries are copied into the list too; only non-null ones get a Parent
                    // link.
                    _children.AddRange(value);
                    foreach (var item in value)
                    {
                        // An item that belonged to another Tree is removed from that tree's list
                        // by its Parent setter; an item already linked to this node is left
                        // unchanged.
                        if (item != null)
                            item.Parent = this;
                    }
                }
            }
        }

        /// <summary>
        /// 移除子级项
        /// </summary>
        /// <param name="child">已有的子级项</param>
        /// <returns>如果找到该子级且可以移除,返回真；否则返回假</returns>
        /// <remarks>当该项不是本节点的子级的时候，抛出异常</remarks>
        public bool RemoveNode(ITree<T> child)
        {
            // The argument is checked through its Parent before the cast, so a node of another
            // parent throws instead of returning false; the cast then requires child to be a
            // Tree<T>.
            if (child.Parent != this)
                throw new InvalidOperationException(System_Extension_Library.System.Collections.Generic.GenericResources.ERR_Tree_NotParent);
            bool result = _children.Remove((Tree<T>)child);
            if (result)
            {
                // The child's link is cleared only when it was actually in the list; the field is
                // set directly, since the Parent setter would remove the child again.
                ((Tree<T>)child)._parent = null;
                return true;
            }
            // Reached when the child links here but is missing from the list; the Parent setter
            // turns this result into an InvalidOperationException.
            return false;
        }

        /// <summary>
        /// The cast means only a Tree&lt;T&gt; or null can be assigned through the interface; any
        /// other ITree implementation throws InvalidCastException.
        /// </summary>
        ITree<T> ITree<T>.Parent { get { return _parent; } set { Parent = (Tree<T>)value; } }
        IList<ITree<T>> ITree<T>.Nodes
        {
            get
            {
                if (_children == null)
                    return null;
                // A copy of the list is returned, so changes to the array do not reach the tree;
                // array covariance lets a Tree<T>[] serve as IList<ITree<T>>.
                return _children.ToArray();
            }
            // The list passed in must itself implement IList<Tree<T>>, as a Tree<T>[] does; a list
            // that is only an IList<ITree<T>> fails the cast.
            set { Nodes = (IList<Tree<T>>)value; }
        }


        /// <summary>
        /// 添加（但不指定子级值）子级节点
        /// </summary>
        /// <returns>新建的子级节点</returns>
        public Tree<T> AddNode()
        {
            if (_children == null)
            {
                _children = new List<Tree<T>>();
            }
            // The field is set directly because a new node has no old parent to detach from; both
            // sides of the link exist before the node is returned.
            Tree<T> node = new Tree<T> { _parent = this };
            _children.Add(node);
            return node;
        }

        /// <summary>
        /// 添加子级节点
        /// </summary>
        /// <param name="value">子级的值</param>
        /// <returns>新建的子级节点</returns>
        public Tree<T> AddNode(T value)
        {
            if (_children == null)
            {
                _children = new List<Tree<T>>();
            }
            // Same steps as the parameterless overload, with Value set in the same initializer.
            Tree<T> node = new Tree<T> { _parent = this, Value = value };
            _children.Add(node);
            return node;
        }

    }

    /// <summary>
    /// Adapts an enumerator of ITree nodes to one of DictTree nodes: Current casts each item, so
    /// every item must be a DictTree or null, and the other members pass straight through to the
    /// wrapped enumerator.
    /// </summary>
    internal class _dictTreeEnumerator<TKey, TValue> : IEnumerator<DictTree<TKey, TValue>>
    {
        IEnumerator<ITree<KeyValuePair<TKey, TValue>>> _ie;

        internal _dictTreeEnumerator(IEnumerator<ITree<KeyValuePair<TKey, TValue>>> ie)
        {
            // Precondition: the wrapped enumerator must exist, since every member calls into it.
            Contract.Requires(ie != null);
            _ie = ie;
        }
        public DictTree<TKey, TValue> Current
        {
            get { return (DictTree<TKey, TValue>)_ie.Current; }
        }

        public void Dispose()
        {
            _ie.Dispose();
        }

        object System.Collections.IEnumerator.Current
        {
            // The non-generic Current hands back the item uncast.
            get { return _ie.Current; }
        }

        public bool MoveNext()
        {
            return _ie.MoveNext();
        }

        public void Reset()
        {
            _ie.Reset();
        }
    }
    
    /// <summary>
    /// 字典树
    /// </summary>
    /// <typeparam name="TKey">键类型</typeparam>
    /// <typeparam name="TValue">值类型</typeparam>
    [DebuggerDisplay("Key = {Value.Key}, Value = {Value.Value}")]
    public class DictTree<TKey, TValue> : ITree<KeyValuePair<TKey, TValue>>, IEnumerable<DictTree<TKey, TValue>>
    {
        /// <summary>
        /// Set by the constructors and rewritten by the interface Value setter; the parent's
        /// dictionary stores this node under this key.
        /// </summary>
        TKey _key;
        DictTree<TKey, TValue> _parent;
        /// <summary>
        /// Children by key, so sibling keys are unique; it stays null until a child is added or the
        /// interface Nodes setter runs.
        /// </summary>
        HybridDictionary<TKey, DictTree<TKey, TValue>> _dict;

        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="key">键</param>
        public DictTree(TKey key)
        {
            _key = key;
        }

        /// <summary>
        /// 初始化
        /// </summary>
        public DictTree() { }
        
        /// <summary>
        /// 初始化
        /// </summary>
        /// <param name="key">键</param>
        /// <param name="value">值</param>
        public DictTree(TKey key, TValue value)
        {
            _key = key;
            Value = value;
        }

        /// <summary>
        /// 值
        /// </summary>
        public TValue Value { get; set; }

        /// <summary>
        /// 键
        /// </summary>
        public TKey Key { get { return _key; } }

        /// <summary>
        /// 父节点
        /// </summary>
        /// <remarks>如果根节点没有父节点则为null</remarks>
        public DictTree<TKey, TValue> Parent
        {
            get { return _parent; }
            set
            {
                // Detaching goes through RemoveNode by key, which drops whatever child the old
                // parent stores under this node's key. The node is not put into the new parent's
                // dictionary here; AddNode does that after setting the link.
                if (_parent != value)
                {
                    if (_parent == null || _parent.RemoveNode(this))
                    {
                        _parent = value;
                    }
                    else throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// 获取指定键的子级节点
        /// </summary>
        /// <param name="childKey">子级键</param>
        /// <returns>子级节点</returns>
        public DictTree<TKey, TValue> this[TKey childKey]
        {
            // Direct dictionary lookup; TryGetNode is the form that reports a missing child
            // through its result.
            get { return _dict[childKey]; }
        }

        /// <summary>
        /// 尝试按key转到指定的子节点
        /// </summary>
        /// <param name="childKey">子节点的key</param>
        /// <param name="child">得到子节点</param>
        /// <returns>操作结果，true表示成功。如果返回false，child为null</returns>
        public bool TryGetNode(TKey childKey, out DictTree<TKey, TValue> child)
        {
            // A node without children answers false at once, with child set to null.
            if (_dict == null || _dict.Count == 0)
            {
                child = null;
                return false;
            }
            return _dict.TryGetValue(childKey, out child);
        }

        /// <summary>
        /// 添加子级的节点
        /// </summary>
        /// <param name="key">子级键</param>
        /// <param name="value">子级值</param>
        /// <returns>新建的子级节点</returns>
        /// <remarks>如果已有该子级节点则返回null</remarks>
        public DictTree<TKey, TValue> AddNode(TKey key, TValue value)
        {
            if (_dict == null)
            {
                _dict = new HybridDictionary<TKey, DictTree<TKey, TValue>>();
            }
            // A duplicate key leaves the tree unchanged and gives null instead of an exception.
            if (_dict.ContainsKey(key))
            {
                return null;
            }
            var node = new DictTree<TKey, TValue>(key, value);
            // The new node has no parent yet, so this only sets the link; the dictionary entry is
            // added next.
            node.Parent = this;
            _dict.Add(key, node);
            return node;
        }

        /// <summary>
        /// 添加子级的节点
        /// </summary>
        /// <param name="node">子级节点</param>
        /// <exception cref="ArgumentNullException">node为空</exception>
        public void AddNode(DictTree<TKey, TValue> node)
        {
            if (_dict == null)
            {
                _dict = new HybridDictionary<TKey, DictTree<TKey, TValue>>();
            }
            // The link is set first, which removes the node from any previous parent under its key
            // before it is stored here.
            node.Parent = this;
            _dict.Add(node.Key, node);
        }

        /// <summary>
        /// 移除子级项
        /// </summary>
        /// <param name="key">子级项的键</param>
        /// <returns>如果找到该子级且可以移除,返回真；否则返回假</returns>
        public bool RemoveNode(TKey key)
        {
            // Only the dictionary entry is removed; the removed child's _parent stays as it is,
            // and the Parent setter overwrites it afterwards.
            return _dict != null && _dict.Remove(key);
        }

        /// <summary>
        /// 移除子级项
        /// </summary>
        /// <param name="node">已有的子级项</param>
        /// <returns>如果找到该子级且可以移除,返回真；否则返回假</returns>
        public bool RemoveNode(DictTree<TKey, TValue> node)
        {
            // Removal is by key, so whichever child is stored under node's key is removed.
            return RemoveNode(node._key);
        }

        /// <summary>
        /// 随机获取下一个可走的节点
        /// </summary>
        /// <returns> 如果没有可以走的路径，则返回当前节点 </returns>
        public DictTree<TKey, TValue> Next()
        {
            // Random walk to a leaf. A node with several children moves to one picked by index
            // from RandomEx's generator, a node with one child moves to that child, and a node
            // with none is returned. For example, if this node has children a and b and a has
            // child c, the result is c or b.
            var p = this;
            while (true)
            {
                int count = p._dict == null ? 0 : p._dict.Count;
                if (count > 1)
                    p = p._dict.Values.ElementAt(RandomEx.GetRandom().Next(0, count));
                else if (count == 1)
                    p = p._dict.Values.First();
                else return p;
            }
        }

        /// <summary>
        /// 子节点集合
        /// </summary>
        public DictTree<TKey, TValue>[] Nodes
        {
            get
            {
                // Snapshot array: null while the dictionary has never been created, and an empty
                // array once it exists but holds nothing.
                return _dict == null ? null : _dict.Values.ToArray();
            }
        }

        /// <summary>
        /// 清空所有子级
        /// </summary>
        public void Clear()
        {
            if (_dict == null)
                return;
            // Keys are copied first so that removal does not modify the collection being
            // enumerated.
            var keys = _dict.Keys.ToArray();
            foreach (var key in keys)
            {
                RemoveNode(key);
            }
        }

        /// <summary>
        /// 判断当前节点是否有子节点
        /// </summary>
        public bool HasChildren { get { return _dict != null && _dict.Count > 0; } }

        IList<ITree<KeyValuePair<TKey, TValue>>> ITree<KeyValuePair<TKey, TValue>>.Nodes
        {
            get
            {
                // A DictTree<TKey, TValue>[] is cast to an IList of ITree through array
                // covariance; the result is null for a node that never had children.
                return (IList<ITree<KeyValuePair<TKey, TValue>>>)this.Nodes;
            }
            set
            {
                if (_dict == null)
                {
                    _dict = new HybridDictionary<TKey, DictTree<TKey, TValue>>();
                }
                else
                {
                    // Values are copied to an array first because each Parent = null calls
                    // RemoveNode on this node, which changes the dictionary and ends up emptying
                    // it.
                    var nodes = _dict.Values.ToArray();
                    foreach (var node in nodes)
                    {
                        node.Parent = null;
                    }
                }
                foreach (var node in value)
                {
                    // New nodes are built from each given node's key and value and stored
                    // directly; the given nodes themselves, and any children they have, do not
                    // enter this tree.
                    _dict.Add(node.Value.Key, new DictTree<TKey, TValue>(node.Value.Key, node.Value.Value));
                }
            }
        }
        ITree<KeyValuePair<TKey, TValue>> ITree<KeyValuePair<TKey, TValue>>.Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                Parent = (DictTree<TKey, TValue>)value;
            }
        }
        KeyValuePair<TKey, TValue> ITree<KeyValuePair<TKey, TValue>>.Value
        {
            get
            {
                // The interface value pairs the node's key with its Value.
                return new KeyValuePair<TKey, TValue>(_key, this.Value);
            }
            set
            {
                // Rekeying: the node leaves its parent's dictionary under the old key and rejoins
                // under the new one, so the parent finds it by its current key. AddNode's Parent
                // assignment does nothing here because the link already points to that parent.
                // Only the key is taken from the pair; Value is not changed.
                if (_parent != null)
                {
                    _parent.RemoveNode(_key);
                }
                _key = value.Key;
                if (_parent != null)
                {
                    _parent.AddNode(this);
                }
            }
        }

        /// <summary>
        /// 移除子级项
        /// </summary>
        /// <param name="child">已有的子级项</param>
        /// <returns>如果找到该子级且可以移除,返回真；否则返回假</returns>
        public bool RemoveNode(ITree<KeyValuePair<TKey, TValue>> child)
        {
            // A DictTree's interface Value is its key paired with its value, so this removes by
            // the child's key.
            return this.RemoveNode(child.Value.Key);
        }
        
        /// <summary>
        /// 根据路径获取节点值
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>节点值</returns>
        public TValue this[TKey[] path]
        {
            get
            {
                // Walks every key but the last, then looks up the last one; for example, path { a,
                // b } returns this[a][b].Value. A missing key throws KeyNotFoundException, and an
                // empty path makes Last throw InvalidOperationException.
                var node = this;
                for (int i = 0; i < path.Length - 1; i++)
                {
                    TKey key = path[i];
                    if (!node.TryGetNode(key, out node))
                    {
                        throw new KeyNotFoundException();
                    }
                }
                TKey k = path.Last();
                if (!node.TryGetNode(k, out node))
                {
                    throw new KeyNotFoundException();
                }
                return node.Value;
            }
        }

        /// <summary>
        /// 根据路径判断节点是否存在
        /// </summary>
        /// <param name="path">路径</param>
        /// <returns>操作结果</returns>
        public bool ContainsPath(TKey[] path)
        {
            // An empty path skips the loop and returns true, since node is still this node.
            var node = this;
            for (int i = 0; i < path.Length; i++)
            {
                TKey key = path[i];
                if (!node.TryGetNode(key, out node))
                {
                    return false;
                }
            }
            return node != null;
        }

        /// <summary>
        /// 根据路径获取节点
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="node">输出节点</param>
        /// <returns>操作结果</returns>
        public bool GetNodeByPath(TKey[] path, out DictTree<TKey, TValue> node)
        {
            // Same walk as the path indexer, but a miss sets node to null and returns false
            // instead of throwing; an empty path still throws in Last.
            var root = this;
            for (int i = 0; i < path.Length - 1; i++)
            {
                TKey key = path[i];
                if (!root.TryGetNode(key, out root))
                {
                    node = null;
                    return false;
                }
            }
            TKey k = path.Last();
            if (!root.TryGetNode(k, out root))
            {
                node = null;
                return false;
            }
            node = root;
            return true;
        }

        /// <summary>
        /// 根据路径获取节点值
        /// </summary>
        /// <param name="path">路径</param>
        /// <param name="value">输出值</param>
        /// <returns>操作结果</returns>
        public bool GetValueByPath(TKey[] path, out TValue value)
        {
            DictTree<TKey, TValue> node;
            // On a miss, value becomes default(TValue), which only the result tells apart from a
            // stored default.
            var result = GetNodeByPath(path, out node);
            if (result)
            {
                value = node.Value;
                return true;
            }
            value = default(TValue);
            return false;
        }

        /// <summary>
        /// 尝试根据路径创建节点，如果创建失败则返回空值
        /// </summary>
        /// <param name="path">路径集合</param>
        /// <param name="value">赋值</param>
        /// <param name="nodeAdded">添加了一个节点时发出通知</param>
        /// <returns>创建的新节点</returns>
        /// <remarks>
        /// 创建失败的条件：
        /// 1）输入的路径为空或长度等于0
        /// </remarks>
        public DictTree<TKey, TValue> TryAddByPath(TKey[] path, TValue value, Action<DictTree<TKey, TValue>> nodeAdded = null)
        {
            try
            {
                // Missing keys before the last are created with default(TValue) and each one is
                // reported through nodeAdded; the final key gets value and is not reported. For
                // example, with only a present, path { a, b, c } creates b (reported), then c, and
                // returns c.
                var root = this;
                DictTree<TKey, TValue> child;
                for (int i = 0, c = path.Length - 1; i < c; i++)
                {
                    TKey key = path[i];
                    if (!root.TryGetNode(key, out child))
                    {
                        root = root.AddNode(key, default(TValue));
                        if (nodeAdded != null)
                            nodeAdded(root);
                    }
                    else
                        root = child;
                }
                TKey k = path.Last();
                // If the final key already exists the result is null, but intermediate nodes
                // created on the way stay in the tree.
                if (!root.TryGetNode(k, out child))
                {
                    return root.AddNode(k, value);
                }
                return null;
            }
            catch (Exception)
            {
                // Every exception, including one from a null or empty path or from the nodeAdded
                // callback, becomes null; nodes created before it stay in the tree.
                return null;
            }
        }

        /// <summary>
        /// 根据路径创建节点
        /// </summary>
        /// <param name="path">路径集合</param>
        /// <param name="value">赋值</param>
        /// <param name="nodeAdded">添加了一个节点时发出通知</param>
        /// <returns>创建的新节点</returns>
        /// <exception cref="System.InvalidOperationException">创建失败，创建失败的条件，请参看TryAddByPath()方法</exception>
        public DictTree<TKey, TValue> AddByPath(TKey[] path, TValue value, Action<DictTree<TKey, TValue>> nodeAdded = null)
        {
            var node = TryAddByPath(path, value, nodeAdded);
            // A null from TryAddByPath becomes an InvalidOperationException, whether the final key
            // already existed or an exception was swallowed.
            if (node == null)
            {
                throw new InvalidOperationException(string.Format(System_Extension_Library.System.Collections.Generic.GenericResources.ERR_TreeEx_PathConflict, path));
            }
            return node;
        }

        /// <summary>
        /// Both enumerators walk this node and its descendants breadth-first through TreeEx; the
        /// generic one wraps the result so that items come back typed as DictTree.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetBreadthFirstEnumerator();
        }

        IEnumerator<DictTree<TKey, TValue>> IEnumerable<DictTree<TKey, TValue>>.GetEnumerator()
        {
            return new _dictTreeEnumerator<TKey, TValue>(this.GetBreadthFirstEnumerator());
        }
    }

    /// <summary>
    /// 二叉树
    /// </summary>
    /// <typeparam name="T">数据类型</typeparam>
    public class BinaryTree<T> : IBinaryTree<T>
    {
        /// <summary>
        /// RemoveNode clears a child's _parent together with the slot that held it.
        /// </summary>
        BinaryTree<T> _parent;
        BinaryTree<T> _left;
        BinaryTree<T> _right;

        /// <summary>
        /// 数据值
        /// </summary>
        public T Value { get; set; }

        /// <summary>
        /// 父级
        /// </summary>
        public BinaryTree<T> Parent
        {
            get { return _parent; }
            set
            {
                if (_parent != value)
                {
                    // RemoveNode on the old parent clears whichever slot held this node; when
                    // neither slot does, it returns false and the setter throws.
                    if (_parent == null || _parent.RemoveNode(this))
                    {
                        _parent = value;
                    }
                    else throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// 左子节点
        /// </summary>
        public BinaryTree<T> LeftNode
        {
            get { return _left; }
            set
            {
                _left = value;
                // The slot is assigned before the link, and setting value's Parent detaches it
                // from any other parent first; null just empties the slot.
                if (value != null) value.Parent = this;
            }
        }

        /// <summary>
        /// 右子节点
        /// </summary>
        public BinaryTree<T> RightNode
        {
            get { return _right; }
            set
            {
                _right = value;
                if (value != null) value.Parent = this;
            }
        }

        public IList<BinaryTree<T>> Nodes
        {
            get
            {
                // Only non-null children are returned, left first, and with no children the result
                // is null rather than an empty array; for example, only a right child gives {
                // right }.
                if (_left == null)
                {
                    if (_right == null) return null;
                    return new[] { _right };
                }
                else
                {
                    if (_right == null)
                        return new[] { _left };
                    return new[] { _left, _right };
                }
            }
            set
            {
                // Needs at least two entries: index 0 becomes the left child and index 1 the
                // right, and a null entry empties that side.
                LeftNode = value[0];
                RightNode = value[1];
            }
        }

        /// <summary>
        /// Same breadth-first, value-by-value comparison as Tree&lt;T&gt;.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as BinaryTree<T>;
            if (other == null)
            {
                return false;
            }

            if (this == other)
            {
                return true;
            }
            var thisNodes = TreeEx.GetBreadthFirstEnumerator(this);
            var otherNodes = TreeEx.GetBreadthFirstEnumerator(other);

            while (thisNodes.MoveNext())
            {
                if (otherNodes.MoveNext())
                {
                    var node = thisNodes.Current;
                    var otherNode = otherNodes.Current;

                    var nodeIsNull = node == null;
                    var otherIsNull = otherNode == null;

                    if (nodeIsNull != otherIsNull)
                    {
                        return false;
                    }

                    if (!nodeIsNull)
                    {
                        var value = node.Value;
                        var otherValue = otherNode.Value;

                        var valueIsNull = value == null;
                        var otherValueIsNull = otherValue == null;

                        if (valueIsNull != otherValueIsNull || (!valueIsNull && !value.Equals(otherValue)))
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    return false;
                }
            }

            if (otherNodes.MoveNext())
                return false;

            return true;
        }

        public override string ToString()
        {
            // Formatting is handed to the ToString extension with breadth-first order.
            return this.ToString(TreeSearchMode.BreadthFirst);
        }

        public bool RemoveNode(ITree<T> child)
        {
            // Reference comparison against each slot, left first; unlike Tree<T>.RemoveNode, a
            // node that is not a child gives false rather than an exception.
            if (_left == child)
            {
                _left._parent = null;
                _left = null;
                return true;
            }
            else if (_right == child)
            {
                _right._parent = null;
                _right = null;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The interface setters cast to BinaryTree&lt;T&gt;, so any other ITree or IBinaryTree
        /// implementation throws InvalidCastException.
        /// </summary>
        ITree<T> ITree<T>.Parent
        {
            get
            {
                return _parent;
            }
            set
            {
                Parent = (BinaryTree<T>)value;
            }
        }
        IBinaryTree<T> IBinaryTree<T>.LeftNode
        {
            get
            {
                return _left;
            }
            set
            {
                this.LeftNode = (BinaryTree<T>)value;
            }
        }
        IBinaryTree<T> IBinaryTree<T>.RightNode
        {
            get
            {
                return _right;
            }
            set
            {
                this.RightNode = (BinaryTree<T>)value;
            }
        }
        IList<ITree<T>> ITree<T>.Nodes
        {
            get
            {
                // Unlike the public Nodes, this always returns two entries, left then right, nulls
                // included.
                return new[] { _left, _right };
            }
            set
            {
                // Entries must be BinaryTree<T> or null, and there must be at least two.
                this.LeftNode = (BinaryTree<T>)value[0];
                this.RightNode = (BinaryTree<T>)value[1];
            }
        }

    }
}
