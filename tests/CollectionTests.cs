using System;
using System.Collections.Generic;
using System.Collections.Generic.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;
using PropertyCollection = System.Collections.PropertyCollection;

namespace Tests
{
    public class CollectionTests
    {
        [Fact]
        public void ArrayDictionaryIsADictionaryAndAList()
        {
            var d = new ArrayDictionary<string, int> { { "a", 1 }, { "b", 2 } };
            d.Add(5);
            Assert.Equal(5, d[2]);
            Assert.Equal(1, d["a"]);
            Assert.Equal(1, d.IndexOf("b"));
            d.Insert(1, 9);
            Assert.Equal(new[] { 1, 9, 2, 5 }, d.Values);
            Assert.Equal(4, d.Count);
            d.RemoveAt(0);
            Assert.True(d.Remove(null));
            Assert.Equal(new[] { "b", null }, d.Keys);
            d[null] = 7;
            var pairs = new KeyValuePair<string, int>[2];
            d.CopyTo(pairs, 0);
            Assert.Equal(7, pairs[1].Value);
            Assert.Throws<KeyNotFoundException>(() => d["z"]);
            d["z"] = 3;
            Assert.Equal(3, d["z"]);
            Assert.False(d.Remove(new KeyValuePair<string, int>("z", 4)));
            Assert.Empty(new ArrayDictionary<string, int>().Keys);
            while (d.Count < ArrayDictionary<string, int>.Capacity) d.Add("k" + d.Count, 0);
            Assert.Throws<InvalidOperationException>(() => d.Insert(0, 1));
        }

        [Fact]
        public void ListDictionaryKeepsInsertionOrder()
        {
            var d = new ListDictionary<string, int> { { "z", 1 }, { "a", 2 }, { null, 3 } };
            Assert.Equal(new[] { "z", "a", null }, d.Keys);
            Assert.Equal(3, d[null]);
            Assert.Throws<InvalidOperationException>(() => d.Add("a", 0));
            Assert.True(d.Remove("z"));
            Assert.Equal(2, d.Count);
            d["b"] = 4;
            Assert.Equal(4, d["b"]);
            Assert.False(d.Remove(new KeyValuePair<string, int>("a", 0)));
            Assert.Equal(3, d.Count);
        }

        [Fact]
        public void MDictionaryHoldsManyValuesAKey()
        {
            var d = new MDictionary<string, int>();
            d.Add("a", 1);
            d.Add("a", new[] { 2, 3 });
            d.Add("b", 4);
            Assert.Equal(4, d.Count);
            d.Remove("a", 2);
            int[] values;
            d.TryGetValue("a", out values);
            Assert.Equal(new[] { 1, 3 }, values);
        }

        [Fact]
        public void CollectionExtensions()
        {
            var d = new Dictionary<string, int> { { "a", 1 } };
            d.ChangeKey("a", "b");
            Assert.Equal(1, d["b"]);
            IList<int> list = new List<int> { 1 };
            list.AddRange(new[] { 5, 6, 7 }, 1);
            Assert.Equal(new[] { 1, 6, 7 }, list);
            list.RemoveLast();
            Assert.Equal(new[] { 1, 6 }, list);
            var set = new HashSet<int> { 1, 2 };
            Assert.True(set.ContainsAny(new[] { 3, 2 }));
            Assert.False(set.ContainsAll(new[] { 3, 2 }));
        }

        [Fact]
        public void ValueKeptAtAStreamOffset()
        {
            var ms = new MemoryStream();
            ms.WriteBytes(new byte[] { 9, 9 });
            var v = new ValueInStream<int>();
            v.Update(42);
            v.SaveValue(ms, (s, x) => s.WriteInt32(x));
            v.Update(43);
            v.SaveValue(ms, (s, x) => s.WriteInt32(x));
            Assert.Equal(6, ms.Length);
            var back = new ValueInStream<int>(2);
            back.LoadValue(ms, s => s.ReadInt32());
            back.SaveValue(ms, (s, x) => s.WriteInt32(x + 1));
            ms.SeekTo(2);
            Assert.Equal(43, ms.ReadInt32());
        }

        static BinaryTree<int> Node(int v, BinaryTree<int> left = null, BinaryTree<int> right = null)
        {
            return new BinaryTree<int> { Value = v, LeftNode = left, RightNode = right };
        }

        [Fact]
        public void BinaryTreeWalks()
        {
            var t = Node(4, Node(2, Node(1), Node(3)), Node(6, null, Node(7)));
            Assert.Equal("4, 2, 6, 1, 3, 7", t.ToString());
            Assert.Equal("4, 2, 1, 3, 6, 7", t.ToString(TreeSearchMode.PreOrder));
            Assert.Equal("1, 2, 3, 4, 6, 7", t.ToString(TreeSearchMode.InOrder));
            Assert.Equal("1, 3, 2, 7, 6, 4", t.ToString(TreeSearchMode.PostOrder));
            Assert.Equal("1, 2", Node(1, null, Node(2)).ToString(TreeSearchMode.InOrder));
            Assert.Equal("1, 2, 3", Node(3, Node(1, null, Node(2))).ToString(TreeSearchMode.InOrder));
            Assert.Equal(t, Node(4, Node(2, Node(1), Node(3)), Node(6, null, Node(7))));
            Assert.NotEqual(t, Node(4, Node(2, Node(1), Node(3)), Node(6, Node(7))));
        }

        [Fact]
        public void BinaryNodesMoveBetweenParents()
        {
            var child = Node(1);
            var a = Node(2, child);
            var b = Node(3);
            b.RightNode = child;
            Assert.Null(a.LeftNode);
            Assert.Same(b, child.Parent);
            child.Parent = null;
            Assert.Null(b.RightNode);
        }

        [Fact]
        public void TreeNodesAddRemoveAndCompare()
        {
            var t = new Tree<string> { Value = "r" };
            var a = t.AddNode("a");
            t.AddNode("b").AddNode("c");
            Assert.Equal("r, a, b, c", t.ToString(TreeSearchMode.BreadthFirst));
            Assert.Equal("a, c, b, r", t.ToString(TreeSearchMode.PostOrder));
            Assert.True(t.RemoveNode(a));
            Assert.Null(a.Parent);
            Assert.Equal("r, b, c", t.ToString(TreeSearchMode.PreOrder));
            Assert.Throws<InvalidOperationException>(() => t.RemoveNode(a));
            var other = new Tree<string> { Value = "r" };
            other.AddNode("b").AddNode("c");
            Assert.Equal(t, other);
            Assert.Throws<ArgumentException>(() => t.ToString(TreeSearchMode.InOrder));
        }

        [Fact]
        public void DictTreeByPath()
        {
            var t = new DictTree<string, int>("root");
            var added = new List<string>();
            t.AddByPath(new[] { "a", "b", "c" }, 3, n => added.Add(n.Key));
            Assert.Equal(new[] { "a", "b" }, added);
            Assert.Equal(3, t[new[] { "a", "b", "c" }]);
            Assert.True(t.ContainsPath(new[] { "a", "b" }));
            Assert.Null(t.TryAddByPath(new[] { "a", "b", "c" }, 4));
            Assert.Throws<InvalidOperationException>(() => t.AddByPath(new[] { "a", "b", "c" }, 4));
            DictTree<string, int> node;
            Assert.True(t.GetNodeByPath(new[] { "a" }, out node));
            Assert.Equal("c", node.Next().Key);
            for (int i = 0; i < 10; i++) t.AddNode("k" + i, i);
            Assert.Equal(11, t.Nodes.Length);
            Assert.Equal(new[] { "root", "a" }, t.Take(2).Select(n => n.Key));
            Assert.True(t.HasChildren);
            t.Clear();
            Assert.False(t.HasChildren);
            Assert.False(t.ContainsPath(new[] { "a" }));
        }

        [Fact]
        public void PropertiesFromTextStreamAndOperators()
        {
            var p = new PropertyCollection();
            p.AddPropertyFromText("size:10 // px" + Environment.NewLine + "url:http://x" + Environment.NewLine + "junk");
            Assert.Equal("10 ", p["size"]);
            Assert.Equal("http:", p["url"]);
            p = p + "mode:fast" - "url";
            var ms = new MemoryStream();
            p.SaveToStream(ms);
            ms.SeekToBegin();
            var back = new PropertyCollection();
            back.AddPropertyFromStream(ms);
            Assert.Equal("fast", back["mode"]);
            Assert.Throws<KeyNotFoundException>(() => back["url"]);
        }
    }
}
