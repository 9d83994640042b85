/*
 * Enumerates a general tree in post order without recursion, yielding each node after all of its
 * children. The stack holds one pair for each ancestor of the current node: the ancestor and the
 * index of its next child to visit. MoveNext first descends to the leftmost leaf. After that, each
 * call either finishes a parent whose index has reached its child count, or steps into the next
 * child and descends to that child's leftmost leaf.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Collections.Generic
{
    internal class _postSearchEnumerator<T> : IEnumerator<ITree<T>>
    {
        private ITree<T> _root;
        private Stack<Pair<ITree<T>, Int32>> _stack;
        private ITree<T> _curr;
        /// <summary>
        /// Set when _curr was just popped as a finished parent. Without it, a parent with children
        /// would fail the finished-node test in MoveNext, and the same node would be yielded again
        /// on every call.
        /// </summary>
        private Boolean _pop;
        private Boolean _begin;

        internal _postSearchEnumerator(ITree<T> root)
        {
            _root = root;
            _stack = new Stack<Pair<ITree<T>, Int32>>();
        }

        #region IEnumerator<ITree<T>> 成员

        public ITree<T> Current
        {
            get
            {
                if (_begin == false)
                    throw new InvalidOperationException();
                return _curr;
            }
        }

        #endregion

        #region IDisposable 成员

        public void Dispose()
        {
            _stack.Clear();
            _root = null;
            _curr = null;
        }

        #endregion

        #region IEnumerator 成员

        object IEnumerator.Current
        {
            get { return Current; }
        }

        public Boolean MoveNext()
        {
            if (!_begin)
            {
                _curr = _root;
                _begin = true;
                while (_curr != null && _curr.Nodes != null && _curr.Nodes.Count > 0)
                {
                    // Each ancestor is stored with index 1 because its child 0 is the one being
                    // descended into.
                    _stack.Push(new Pair<ITree<T>, Int32>(_curr, 1));
                    _curr = _curr.Nodes[0];
                }
            }
            else if (_curr == null || _curr.Nodes == null || _pop || _curr.Nodes.Count == 0)
            {
                if (_stack.Count == 0)
                    return false;
                var top = _stack.Peek();
                var parent = top.Value1;
                var children = parent.Nodes;
                var next = top.Value2;
                // With A having children B and C, and B having child D, the calls yield D, B, C, A
                // and then return false.
                if (next == children.Count)
                {
                    _pop = true;
                    _stack.Pop();
                    _curr = parent;
                }
                else
                {
                    _pop = false;
                    _curr = children[top.Value2++];
                    if (_curr != null)
                    {
                        children = _curr.Nodes;
                        while (children != null && children.Count > 0)
                        {
                            _stack.Push(new Pair<ITree<T>, Int32>(_curr, 1));
                            _curr = children[0];
                            if (_curr == null)
                                break;
                            children = _curr.Nodes;
                        }
                    }
                }
            }
            return true;
        }

        public void Reset()
        {
            _begin = false;
            _curr = null;
            _pop = false;
            _stack.Clear();
        }

        #endregion
    }
}
