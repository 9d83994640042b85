/*
 * Enumerates a general tree in pre order without recursion, yielding each node before its
 * children. The stack holds each ancestor of the current node, paired with the index of its next
 * child to visit. A node with children is pushed and its first child becomes current. Otherwise
 * the walk climbs past ancestors whose children are all used and takes the next child of the
 * nearest one left.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Collections.Generic
{
    internal class _preSearchEnumerator<T> : IEnumerator<ITree<T>>
    {
        private ITree<T> _root;
        private Stack<Pair<ITree<T>, Int32>> _stack;
        private ITree<T> _curr;
        private Boolean _begin;

        internal _preSearchEnumerator(ITree<T> root)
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
            }
            else if (_curr != null && _curr.Nodes != null && _curr.Nodes.Count > 0)
            {
                // Index 1 is stored because child 0 becomes current right away; a null child is
                // treated like a leaf on the next call.
                _stack.Push(new Pair<ITree<T>, Int32>(_curr, 1));
                _curr = _curr.Nodes[0];
            }
            else
            {
                if (_stack.Count == 0)
                    return false;
                var top = _stack.Peek();
                var children = top.Value1.Nodes;
                var next = top.Value2;
                // For A with children B and C, and B with child D, the order is A, B, D, C.
                // Leaving D pops B, then C is taken from A and A's index becomes 2.
                while (next == children.Count)
                {
                    _stack.Pop();
                    if (_stack.Count == 0)
                        return false;
                    top = _stack.Peek();
                    children = top.Value1.Nodes;
                    next = top.Value2;
                }
                _curr = children[top.Value2++];
            }
            return true;
        }

        public void Reset()
        {
            _curr = null;
            _begin = false;
            _stack.Clear();
        }

        #endregion
    }
}
