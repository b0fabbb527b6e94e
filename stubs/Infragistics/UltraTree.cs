// Stand-in for the Infragistics WinForms UltraTree control (not available here), written from its
// callers DocumentMapViewer and JumpPointControl: a keyed tree on a WinForms TreeView, whose nodes show
// their left and right images around the text and are sorted by the Override's comparer.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Infragistics.Win.UltraWinTree
{
    public delegate void BeforeNodeChangedEventHandler(object sender, CancelableNodeEventArgs e);

    public class CancelableNodeEventArgs : CancelEventArgs
    {
    }

    public class UltraTree : Control, ISupportInitialize
    {
        private readonly TreeView tv = new TreeView();
        private Override _override;

        public UltraTree()
        {
            Nodes = new UltraTreeNodesCollection(tv.Nodes);
            Override = new Override();
            tv.Dock = DockStyle.Fill;
            tv.HideSelection = false;
            tv.DrawMode = TreeViewDrawMode.OwnerDrawText;
            tv.DrawNode += tv_DrawNode;
            tv.BeforeCollapse += tv_BeforeCollapse;
            tv.MouseClick += tv_MouseClick;
            Controls.Add(tv);
        }

        /// <summary>Raised before a node collapses; cancelling keeps it expanded.</summary>
        public event BeforeNodeChangedEventHandler BeforeCollapse;

        public UltraTreeNodesCollection Nodes { get; private set; }

        public Size LeftImagesSize { get; set; } = new Size(16, 16);

        public Size RightImagesSize { get; set; } = new Size(16, 16);

        public bool ShowRootLines
        {
            get { return tv.ShowRootLines; }
            set { tv.ShowRootLines = value; }
        }

        public Override Override
        {
            get { return _override; }
            set
            {
                _override = value;
                value.Tree = this;
                ApplySort();
            }
        }

        /// <summary>The selected node, or null.</summary>
        public UltraTreeNode ActiveNode
        {
            get { return (UltraTreeNode)tv.SelectedNode?.Tag; }
        }

        /// <summary>Finds a node by key at any depth.</summary>
        public UltraTreeNode GetNodeByKey(string key)
        {
            TreeNode[] found = tv.Nodes.Find(key, true);
            return found.Length > 0 ? (UltraTreeNode)found[0].Tag : null;
        }

        /// <summary>The node on the row at the point (client coordinates), or null.</summary>
        public UltraTreeNode GetNodeFromPoint(Point point)
        {
            return (UltraTreeNode)tv.GetNodeAt(point)?.Tag;
        }

        public void ExpandAll()
        {
            tv.ExpandAll();
        }

        public void BeginUpdate()
        {
            tv.BeginUpdate();
        }

        public void EndUpdate()
        {
            tv.EndUpdate();
        }

        void ISupportInitialize.BeginInit()
        {
            tv.BeginUpdate();
        }

        void ISupportInitialize.EndInit()
        {
            tv.EndUpdate();
        }

        /// <summary>Sorts the nodes (and keeps later additions sorted) as the Override says.</summary>
        internal void ApplySort()
        {
            IComparer comparer = _override.SortComparer;
            bool sort = _override.Sort == SortType.Ascending;
            tv.TreeViewNodeSorter = sort && comparer != null ? Comparer<object>.Create((x, y) => comparer.Compare(((TreeNode)x).Tag, ((TreeNode)y).Tag)) : null;
            tv.Sorted = sort;
        }

        private void tv_BeforeCollapse(object sender, TreeViewCancelEventArgs e)
        {
            if (BeforeCollapse != null)
            {
                CancelableNodeEventArgs args = new CancelableNodeEventArgs();
                BeforeCollapse(this, args);
                e.Cancel = args.Cancel;
            }
        }

        /// <summary>A click makes the node under the pointer active first (Mono selects only after Click).</summary>
        private void tv_MouseClick(object sender, MouseEventArgs e)
        {
            TreeNode node = tv.GetNodeAt(e.Location);
            if (node != null)
                tv.SelectedNode = node;
            OnClick(e);
        }

        /// <summary>Draws the left images, the text (in the selected node's colours) and the right images.</summary>
        private void tv_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            UltraTreeNode node = (UltraTreeNode)e.Node.Tag;
            if (e.Bounds.IsEmpty || node == null)
                return;
            int x = e.Bounds.X;
            DrawImages(e.Graphics, node.LeftImages, LeftImagesSize, e.Bounds, ref x);
            Rectangle text = new Rectangle(x, e.Bounds.Y, TextRenderer.MeasureText(e.Node.Text, tv.Font).Width, e.Bounds.Height);
            Color fore = tv.ForeColor;
            if ((e.State & TreeNodeStates.Selected) != 0)
            {
                Appearance a = _override.SelectedNodeAppearance;
                using (SolidBrush back = new SolidBrush(a.BackColor.IsEmpty ? SystemColors.Highlight : a.BackColor))
                    e.Graphics.FillRectangle(back, text);
                fore = a.ForeColor.IsEmpty ? SystemColors.HighlightText : a.ForeColor;
            }
            TextRenderer.DrawText(e.Graphics, e.Node.Text, tv.Font, text, fore, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
            x = text.Right + 2;
            DrawImages(e.Graphics, node.RightImages, RightImagesSize, e.Bounds, ref x);
        }

        private static void DrawImages(Graphics g, List<Image> images, Size size, Rectangle row, ref int x)
        {
            foreach (Image image in images)
            {
                if (image != null)
                {
                    g.DrawImage(image, x, row.Y + (row.Height - size.Height) / 2, size.Width, size.Height);
                    x += size.Width + 2;
                }
            }
        }
    }

    /// <summary>Settings for all nodes of a tree.</summary>
    public class Override
    {
        private SortType sort;
        private IComparer sortComparer;

        internal UltraTree Tree { get; set; }

        /// <summary>Held only; the selected node is drawn with SelectedNodeAppearance.</summary>
        public Appearance ActiveNodeAppearance { get; set; } = new Appearance();

        public Appearance SelectedNodeAppearance { get; set; } = new Appearance();

        /// <summary>Held only; the tree shows the indicator on nodes that have children.</summary>
        public ShowExpansionIndicator ShowExpansionIndicator { get; set; }

        public SortType Sort
        {
            get { return sort; }
            set
            {
                sort = value;
                Tree?.ApplySort();
            }
        }

        /// <summary>Compares two UltraTreeNodes; null sorts by text.</summary>
        public IComparer SortComparer
        {
            get { return sortComparer; }
            set
            {
                sortComparer = value;
                Tree?.ApplySort();
            }
        }
    }

    public enum SortType
    {
        None,
        Ascending
    }

    public enum ShowExpansionIndicator
    {
        CheckOnExpand
    }
}
