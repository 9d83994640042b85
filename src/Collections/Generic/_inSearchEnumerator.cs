using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Collections.Generic
{
    /// <summary>
    /// Walks a binary tree in order, without recursion. The bool in each stack pair records whether
    /// that node's right subtree has already been entered.
    /// </summary>
    internal class _inSearchEnumerator<T> : IEnumerator<IBinaryTree<T>>
    {
        private IBinaryTree<T> _root;
        private Stack<Pair<IBinaryTree<T>, bool>> _stack;
        private IBinaryTree<T> _curr;
        private bool _right;
        private bool _begin;

        internal _inSearchEnumerator(IBinaryTree<T> root)
        {
            _root = root;
            _stack = new Stack<Pair<IBinaryTree<T>, bool>>();
        }

        #region IEnumerator<IBinaryTree<T>> Members

        public IBinaryTree<T> Current
        {
            get
            {
                if (_begin == false)
                    throw new InvalidOperationException();
                return _curr;
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            _stack.Clear();
            _root = null;
            _curr = null;
        }

        #endregion

        #region IEnumerator Members

        object IEnumerator.Current
        {
            get { return this.Current; }
        }

        public bool MoveNext()
        {
            if (!_begin)
            {
                // The first step descends the left spine, pushing each ancestor, so the leftmost
                // node is yielded first.
                _begin = true;
                _curr = _root;
                while (_curr.LeftNode != null)
                {
                    _stack.Push(new Pair<IBinaryTree<T>, bool>(_curr, false));
                    _curr = _curr.LeftNode;
                }
                _right = _curr.RightNode != null;
            }
            else
            {
                // A node with nothing left to descend into is finished. The walk climbs to the
                // nearest ancestor whose right side has not been taken yet.
                if (_curr.RightNode == null && (_curr.LeftNode == null || _right))
                {
                    if (_right)
                        _stack.Pop();
                    if (_stack.Count == 0)
                        return false;
                    var n = _stack.Peek();
                    var s = n.Value1;
                    var b = n.Value2;
                    // Ancestors whose right side has already been taken are complete, so they are
                    // popped. An empty stack ends the walk.
                    while (b)
                    {
                        _stack.Pop();
                        if (_stack.Count == 0)
                            return false;
                        n = _stack.Peek();
                        s = n.Value1;
                        b = n.Value2;
                    }
                    _curr = s;
                    _right = true;
                }
                else
                {
                    if (_right)
                    {
                        // The parent is marked before its right subtree is entered, so climbing
                        // back later skips it.
                        _stack.Peek().Value2 = true;
                        _curr = _curr.RightNode;
                        while (_curr.LeftNode != null)
                        {
                            _stack.Push(new Pair<IBinaryTree<T>, bool>(_curr, false));
                            _curr = _curr.LeftNode;
                        }
                        _right = _curr.RightNode != null;
                    }
                }
            }
            return true;
        }

        public void Reset()
        {
            _curr = null;
            _right = false;
            _begin = false;
            _stack.Clear();
        }

        #endregion
    }
}
