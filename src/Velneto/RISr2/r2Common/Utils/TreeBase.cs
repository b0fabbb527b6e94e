using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Velneto.RISr2.Datastore.WebReference;
using Velneto.RISr2.ReportingController;
using r2ReportingController.Controls;

namespace Velneto.RISr2.r2Common.Utils
{
    /// <summary>
    /// Base of the auto text and standard answer trees: the loaders fill mTreeNodes, which are then
    /// shown in the tree; double-click inserts an entry, the context menu offers New, Edit, Search,
    /// Delete and Preview.
    /// </summary>
    public abstract class TreeBase : UserControl
    {
        /// <summary>Tag of auto text entries.</summary>
        protected string mNodeTypeAutoText = "AUTOTEXT";
        /// <summary>Tag of standard answer entries.</summary>
        protected string mNodeTypeStandardAnswer = "STANDARDANSWER";
        /// <summary>Tag of headings, which cannot be inserted.</summary>
        protected string mNodeTypeLabel = "LABEL";
        protected string mAllPersonalName = "All Personal";
        protected string mAllOrganizationalName = "All Organizational";

        protected EditMode mEditMode;
        /// <summary>-1 until the first Populate, so that one always builds.</summary>
        protected decimal mPersonKey = -1;
        protected List<decimal> mStudyCodeKeys = new List<decimal>();
        protected List<TreeNode> mTreeNodes = new List<TreeNode>();
        public AutoText mDSAutoTextAll;
        public AutoText mDSStandardReportAll;
        protected SearchForm mATSearchForm;
        protected SearchForm mSASearchForm;

        protected System.Windows.Forms.TreeView treeView;
        protected ContextMenuStrip contextMenuStrip1;
        protected ToolStripMenuItem newToolStripMenuItem;
        protected ToolStripMenuItem editToolStripMenuItem;
        protected ToolStripMenuItem searchToolStripMenuItem;
        protected ToolStripMenuItem deleteToolStripMenuItem;
        protected ToolStripMenuItem previewToolStripMenuItem;

        public System.Windows.Forms.TreeView TreeView
        {
            get { return treeView; }
        }

        public abstract void Populate(List<decimal> aStudyCodeKeys);
        public abstract void Insert(string aNodeName, bool aByClick, bool aOverrideUserInputRule);
        protected abstract void LoadDataSets();
        protected abstract void LoadPersonalProcedure();
        protected abstract void LoadPersonal();
        protected abstract void LoadPersonalAll();
        protected abstract void LoadOrgProcedure();
        protected abstract void LoadOrg();
        protected abstract void LoadOrgAll();
        protected abstract void CompleteLoadTree();
        protected abstract void newToolStripMenuItem_Click(object sender, EventArgs e);
        protected abstract void editToolStripMenuItem_Click(object sender, EventArgs e);
        protected abstract void searchToolStripMenuItem_Click(object sender, EventArgs e);
        protected abstract void deleteToolStripMenuItem_Click(object sender, EventArgs e);
        protected abstract void previewToolStripMenuItem_Click(object sender, EventArgs e);

        /// <summary>Loads the datasets and runs every loader into a fresh mTreeNodes; the tree is not touched.</summary>
        public void BuildTreeNodes()
        {
            mTreeNodes = new List<TreeNode>();
            LoadDataSets();
            LoadPersonalProcedure();
            LoadPersonal();
            LoadPersonalAll();
            LoadOrgProcedure();
            LoadOrg();
            LoadOrgAll();
            CompleteLoadTree();
        }

        /// <summary>
        /// Shows mTreeNodes in the tree, on the UI thread. The selected entry stays selected, since the
        /// menu handlers read it after their dialog (a modal dialog refreshes the helper panel under Mono).
        /// </summary>
        public void LoadNodesCollectionToTree()
        {
            if (InvokeRequired)
            {
                Invoke(new MethodInvoker(LoadNodesCollectionToTree));
                return;
            }
            string selected = treeView.SelectedNode?.Name;
            treeView.BeginUpdate();
            treeView.Nodes.Clear();
            treeView.Nodes.AddRange(mTreeNodes.ToArray());
            if (treeView.TreeViewNodeSorter != null)
                treeView.Sort();
            if (selected != null)
                treeView.SelectedNode = treeView.Nodes.Find(selected, true).FirstOrDefault();
            treeView.EndUpdate();
        }

        /// <summary>Rebuilds and shows the nodes for the same person and study codes, after a change.</summary>
        public void Repopulate()
        {
            BuildTreeNodes();
            LoadNodesCollectionToTree();
        }

        /// <summary>
        /// The entries whose name (their description, without the "(added by ...)" of their text)
        /// contains aText (ignoring case), each preceded by those of its parents not listed yet, so a
        /// parent always comes before its children.
        /// </summary>
        public List<TreeNode> Search(string aText)
        {
            List<TreeNode> result = new List<TreeNode>();
            SearchNodes(mTreeNodes, aText.Trim(), result);
            return result;
        }

        private void SearchNodes(System.Collections.IEnumerable aNodes, string aText, List<TreeNode> aResult)
        {
            foreach (TreeNode node in aNodes)
            {
                if (!mNodeTypeLabel.Equals(node.Tag) && (mDSAutoTextAll ?? mDSStandardReportAll).AUTO_TEXT
                    .FindByAUTO_TEXT_KEY(decimal.Parse(node.Name)).NAME.IndexOf(aText, StringComparison.CurrentCultureIgnoreCase) >= 0)
                {
                    List<TreeNode> parents = new List<TreeNode>();
                    for (TreeNode parent = node.Parent; parent != null && !aResult.Contains(parent); parent = parent.Parent)
                        parents.Insert(0, parent);
                    aResult.AddRange(parents);
                    aResult.Add(node);
                }
                SearchNodes(node.Nodes, aText, aResult);
            }
        }

        private void treeView_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            treeView.SelectedNode = e.Node;
        }

        private void treeView_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            if (!mNodeTypeLabel.Equals(e.Node.Tag))
                Insert(e.Node.Name, true, false);
        }

        /// <summary>Edit, Delete and Preview need a selected entry.</summary>
        private void contextMenuStrip1_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            bool entry = treeView.SelectedNode != null && !mNodeTypeLabel.Equals(treeView.SelectedNode.Tag);
            editToolStripMenuItem.Enabled = entry;
            deleteToolStripMenuItem.Enabled = entry;
            previewToolStripMenuItem.Enabled = entry;
        }

        private ToolStripMenuItem NewMenuItem(string aText, EventHandler aClick)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(aText, null, aClick);
            item.Name = aText.ToLower() + "ToolStripMenuItem";
            item.AccessibleName = "UI";
            contextMenuStrip1.Items.Add(item);
            return item;
        }

        /// <summary>Creates the tree and its menu; each derived control calls it once after its own.</summary>
        protected void InitializeComponent()
        {
            SuspendLayout();
            treeView = new System.Windows.Forms.TreeView();
            contextMenuStrip1 = new ContextMenuStrip();
            contextMenuStrip1.Opening += contextMenuStrip1_Opening;
            newToolStripMenuItem = NewMenuItem("New", newToolStripMenuItem_Click);
            editToolStripMenuItem = NewMenuItem("Edit", editToolStripMenuItem_Click);
            searchToolStripMenuItem = NewMenuItem("Search", searchToolStripMenuItem_Click);
            deleteToolStripMenuItem = NewMenuItem("Delete", deleteToolStripMenuItem_Click);
            previewToolStripMenuItem = NewMenuItem("Preview", previewToolStripMenuItem_Click);
            treeView.Dock = DockStyle.Fill;
            treeView.HideSelection = false;
            treeView.Name = "treeView";
            treeView.ContextMenuStrip = contextMenuStrip1;
            treeView.NodeMouseClick += treeView_NodeMouseClick;
            treeView.NodeMouseDoubleClick += treeView_NodeMouseDoubleClick;
            Controls.Add(treeView);
            ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && contextMenuStrip1 != null)
                contextMenuStrip1.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>Orders nodes by their text.</summary>
        public class NodeSorter : System.Collections.IComparer
        {
            public int Compare(object x, object y)
            {
                return string.Compare(((TreeNode)x).Text, ((TreeNode)y).Text, StringComparison.CurrentCulture);
            }
        }
    }
}
