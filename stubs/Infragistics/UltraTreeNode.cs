// Stand-in for the Infragistics WinForms UltraTreeNode and its nodes collection (not available here),
// written from the callers DocumentMapViewer and JumpPointControl. A node wraps a WinForms TreeNode
// whose Name is the key and whose Tag is the UltraTreeNode.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Infragistics.Shared;

namespace Infragistics.Win.UltraWinTree
{
    public class UltraTreeNode : KeyedSubObjectBase, IDisposable
    {
        internal readonly TreeNode Node;

        public UltraTreeNode(string key, string text)
        {
            Key = key;
            Node = new TreeNode(text) { Name = key, Tag = this };
            Nodes = new UltraTreeNodesCollection(Node.Nodes);
        }

        public string Text
        {
            get { return Node.Text; }
            set { Node.Text = value; }
        }

        public UltraTreeNodesCollection Nodes { get; private set; }

        public bool HasNodes
        {
            get { return Node.Nodes.Count > 0; }
        }

        /// <summary>Images drawn before the text.</summary>
        public List<Image> LeftImages { get; } = new List<Image>();

        /// <summary>Images drawn after the text.</summary>
        public List<Image> RightImages { get; } = new List<Image>();

        /// <summary>Takes the node (with its children) out of its parent collection.</summary>
        public void Remove()
        {
            Node.Remove();
        }

        public void Dispose()
        {
            Remove();
        }
    }

    /// <summary>The child nodes of a tree or node, found by index or key.</summary>
    public class UltraTreeNodesCollection : IList
    {
        private readonly TreeNodeCollection nodes;

        internal UltraTreeNodesCollection(TreeNodeCollection nodes)
        {
            this.nodes = nodes;
        }

        public int Count
        {
            get { return nodes.Count; }
        }

        public UltraTreeNode this[int index]
        {
            get { return (UltraTreeNode)nodes[index].Tag; }
        }

        /// <summary>The child with this key, or null.</summary>
        public UltraTreeNode this[string key]
        {
            get { return (UltraTreeNode)nodes[key]?.Tag; }
        }

        public bool Exists(string key)
        {
            return nodes.ContainsKey(key);
        }

        /// <summary>Adds the node; a sorted tree puts it in order.</summary>
        public void Add(UltraTreeNode node)
        {
            nodes.Add(node.Node);
        }

        public void Clear()
        {
            nodes.Clear();
        }

        public IEnumerator GetEnumerator()
        {
            foreach (TreeNode n in nodes)
                yield return n.Tag;
        }

        object IList.this[int index]
        {
            get { return this[index]; }
            set { nodes[index] = ((UltraTreeNode)value).Node; }
        }

        bool IList.IsFixedSize
        {
            get { return false; }
        }

        bool IList.IsReadOnly
        {
            get { return false; }
        }

        object ICollection.SyncRoot
        {
            get { return this; }
        }

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        int IList.Add(object value)
        {
            Add((UltraTreeNode)value);
            return nodes.IndexOf(((UltraTreeNode)value).Node);
        }

        bool IList.Contains(object value)
        {
            return ((IList)this).IndexOf(value) >= 0;
        }

        int IList.IndexOf(object value)
        {
            UltraTreeNode node = value as UltraTreeNode;
            return node == null ? -1 : nodes.IndexOf(node.Node);
        }

        void IList.Insert(int index, object value)
        {
            nodes.Insert(index, ((UltraTreeNode)value).Node);
        }

        void IList.Remove(object value)
        {
            int i = ((IList)this).IndexOf(value);
            if (i >= 0)
                nodes.RemoveAt(i);
        }

        void IList.RemoveAt(int index)
        {
            nodes.RemoveAt(index);
        }

        void ICollection.CopyTo(Array array, int index)
        {
            foreach (object node in this)
                array.SetValue(node, index++);
        }
    }
}
