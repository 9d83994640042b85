using System;
using System.Collections;
using System.Collections.Generic;

namespace System.Collections.Generic
{
    /// <summary>
    /// Walks a binary tree in order, without recursion. The stack holds the nodes whose left
    /// subtree is being walked.
    /// </summary>
    internal class _inSearchEnumerator<T> : IEnumerator<IBinaryTree<T>>
    {
        private IBinaryTree<T> _root;
        private Stack<IBinaryTree<T>> _stack;
        private IBinaryTree<T> _curr;
        private bool _begin;

        internal _inSearchEnumerator(IBinaryTree<T> root)
        {
            _root = root;
            _stack = new Stack<IBinaryTree<T>>();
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
            // Each node is pushed on the way down a left spine and yielded when it is popped;
            // after it the walk goes on in its right subtree.
            IBinaryTree<T> node;
            if (!_begin)
            {
                _begin = true;
                node = _root;
            }
            else node = _curr == null ? null : _curr.RightNode;
            while (node != null)
            {
                _stack.Push(node);
                node = node.LeftNode;
            }
            if (_stack.Count == 0)
            {
                _curr = null;
                return false;
            }
            _curr = _stack.Pop();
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
