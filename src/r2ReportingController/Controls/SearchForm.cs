/*
 * A fixed-size dialog that searches either auto text or standard answers, as chosen by the Type
 * setter, then shows the matches in a separate result tree. Type must be set before Populate, a
 * search or typing, because all of these use mSearchTree. The Search button disables the inputs
 * and starts a worker thread. That thread copies the found nodes into a new TreeView, and
 * DisplayResultsTree adds it on the UI thread under the name "tvSearchResults". ClearTree and
 * Insert later find it again by that name. The Cancel/Clear button aborts a running search, or
 * otherwise clears the results and the search text. The right-to-left preference mirrors the
 * layout and loads a keyboard layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Velneto.RISr2.DataWindow.DataWindowBase;
using Velneto.RISr2.r2Common.ControlIntercept;
using Velneto.RISr2.r2Common.Tools;
using Velneto.RISr2.r2Common.Utils;

namespace r2ReportingController.Controls
{
    public class SearchForm : Form
    {
        private TextboxLabel tbxAutoTextDesc;
        public Label lblDesc;
        private Button btnSearch;
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem insertToolStripMenuItem;
        private Button btnCancelSearch;
        private PictureBox pbSearchProgress;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The tree that is searched and that performs inserts. It is created by the Type setter
        /// and stays null until then.
        /// </summary>
        private TreeBase mSearchTree = null;
        /// <summary>
        /// Held so the Cancel button and Populate can tell whether a search is still running.
        /// </summary>
        private Thread SearchThread = null;
        private bool mRightToLeft = false;

        private const uint KLF_ACTIVATE = 1;  //Activate the layout
        private const string LANG_HE_IL = "0000040d"; // hebrew string

        [DllImport("user32.dll", EntryPoint = "LoadKeyboardLayout")]
        private static extern long LoadKeyboardLayout(string pwszKLID, uint Flags);

        public SearchForm()
        {
            this.InitializeComponent();

            mRightToLeft = UserPreferenceContainer.getInstance().RightToLeftSetting;

            if (mRightToLeft)
            {
                this.RightToLeft = RightToLeft.Yes;
                this.RightToLeftLayout = true;
                LoadKeyboardLayout(LANG_HE_IL, KLF_ACTIVATE);
            }
        }

        /// <summary>
        /// Any running search is stopped first, or else the results and the search text are
        /// cleared, before the search tree is refilled.
        /// </summary>
        public void Populate(List<decimal> aStudyCodeKeys)
        {
            btnCancelSearch_Click(null, null);
            mSearchTree.Populate(aStudyCodeKeys);
        }

        public string Type
        {
            set
            {
                // Only "AT" and "SA" create a tree. Any other value leaves mSearchTree unchanged,
                // so the lines below act on the tree from an earlier set.
                if (value == "AT")
                {
                    lblDesc.Text = GUIIntercept.ApplyTranslation("Auto Text Description:");
                    this.Text = GUIIntercept.ApplyTranslation("Auto Text Search");
                    mSearchTree = new ATSearchTree();
                }
                else if (value == "SA")
                {
                    lblDesc.Text = GUIIntercept.ApplyTranslation("Standard Answer Description:");
                    this.Text = GUIIntercept.ApplyTranslation("Standard Answer Search");
                    mSearchTree = new SASearchTree();
                }

                mSearchTree.AccessibleName = "UI";
                // The result tree in DisplayResultsTree uses the same location, so it covers this
                // tree while results are shown.
                mSearchTree.Location = new System.Drawing.Point(0, 104);
                mSearchTree.Name = "mSearchTree";
                mSearchTree.Size = new System.Drawing.Size(495, 378);
                mSearchTree.TabIndex = 138;
                this.Controls.Add(mSearchTree);

                if (mRightToLeft)
                {
                    this.mSearchTree.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                    this.mSearchTree.TreeView.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                    this.mSearchTree.TreeView.RightToLeftLayout = true;
                }
            }
        }


        private void btnSearch_Click(object sender, EventArgs e)
        {
            // mSearchTree stays disabled until DisplayResultsTree or a cancel enables it again.
            // tbxAutoTextDesc_TextChanged relies on that state to keep Search off.
            btnSearch.Enabled = false;
            mSearchTree.Enabled = false;
            pbSearchProgress.Visible = true;
            btnCancelSearch.Enabled = true;
            btnCancelSearch.Text = GUIIntercept.ApplyTranslation("Cancel");
            ClearTree();

            // The text is read here on the UI thread and passed as the thread argument, so the
            // worker never reads the textbox.
            SearchThread = new Thread(Search);
            SearchThread.Start(tbxAutoTextDesc.Text);
        }


        /// <summary>
        /// Runs on the worker thread, with the search text read on the UI thread. The result tree is
        /// built off-screen here and is only added to the form by DisplayResultsTree.
        /// </summary>
        private void Search(object aText)
        {
            List<TreeNode> lstNodes = mSearchTree.Search((string)aText);
            TreeView TreeView = new TreeView();

            if (mRightToLeft)
            {
                TreeView.RightToLeft = RightToLeft.Yes;
                TreeView.RightToLeftLayout = true;
            }

            TreeView.BeginUpdate();
            try
            {
                if (lstNodes.Count > 0)
                {
                    // The new TreeView is empty at this point, so this call has nothing to clear.
                    ClearNodes(TreeView.Nodes);
                    // The copy of each found node, so that a child goes under its own parent's copy.
                    Dictionary<TreeNode, TreeNode> copies = new Dictionary<TreeNode, TreeNode>();

                    foreach (TreeNode atNode in lstNodes)
                    {
                        //need to create this new node to avoid funky expanding in the clientUI
                        TreeNode newNode = new TreeNode(atNode.Text);

                        //copy over the necessary properties
                        newNode.NodeFont = atNode.NodeFont;
                        // The copied Name is what Insert later receives, and a Tag of "LABEL"
                        // marks a node that cannot be inserted.
                        newNode.Tag = atNode.Tag;
                        newNode.ForeColor = atNode.ForeColor;
                        newNode.Name = atNode.Name;
                        copies[atNode] = newNode;

                        //add the node to the tree
                        TreeNode FoundNode = null;
                        // A node whose parent is not among the results has no copy to go under and
                        // becomes a root. For example, with results [A, B under A, C], A and C are
                        // roots and B sits under A's copy.
                        if (atNode.Parent != null)
                        {
                            // The search lists each parent before its children, so its copy is already made.
                            copies.TryGetValue(atNode.Parent, out FoundNode);
                        }
                        else
                        {
                            FoundNode = null;
                        }

                        if (FoundNode == null)
                        {
                            TreeView.Nodes.Add(newNode);
                        }
                        else
                        {
                            FoundNode.Nodes.Add(newNode);
                        }
                    }
                    TreeView.ExpandAll();
                    // Only reached when there was at least one match, so an empty result tree has
                    // no selection.
                    TreeView.SelectedNode = TreeView.Nodes[0];
                }
            }
            catch
            {
            }
            // This runs even if building the nodes threw, so the nodes copied before the failure
            // are still shown.
            TreeView.EndUpdate();
            TreeView.Visible = true;
            DisplayResultsTree(TreeView);
        }

        delegate void TreeVeiwDelegate(TreeView TreeView);
        //Add the newly populated tree to the control in a thread safe manner
        private void DisplayResultsTree(TreeView TreeView)
        {
            if (this.InvokeRequired)
            {
                // BeginInvoke queues this same method on the UI thread and returns at once, so the
                // worker thread finishes without waiting.
                this.BeginInvoke(new TreeVeiwDelegate(DisplayResultsTree), new object[] { TreeView });
            }
            else //thread safe
            {
                TreeView.ContextMenuStrip = contextMenuStrip1;
                TreeView.Location = new System.Drawing.Point(0, 104);
                // ClearTree and insertToolStripMenuItem_Click find this tree by this name. Each
                // search removes the old tree first, so Controls holds at most one.
                TreeView.Name = "tvSearchResults";
                TreeView.Size = new System.Drawing.Size(491, 378);
                TreeView.TabIndex = 140;
                TreeView.AfterSelect += new TreeViewEventHandler(this.treeAfterSelect);
                TreeView.NodeMouseClick += new TreeNodeMouseClickEventHandler(this.tvSearchResults_NodeMouseClick);
                TreeView.NodeMouseDoubleClick += new TreeNodeMouseClickEventHandler(this.tvSearchResults_NodeMouseDoubleClick);
                this.Controls.Add(TreeView);
                TreeView.BringToFront();

                pbSearchProgress.Visible = false;
                btnSearch.Enabled = true;
                mSearchTree.Enabled = true;
                btnCancelSearch.Enabled = true;
                // The button now clears results instead of cancelling, since no search is running.
                btnCancelSearch.Text = GUIIntercept.ApplyTranslation("Clear");
            }
        }

        /// <summary>
        /// Depth-first: the children of each node are cleared before the collection holding it.
        /// </summary>
        private void ClearNodes(TreeNodeCollection nodes)
        {
            if (nodes == null || nodes.Count == 0) return;
            foreach (TreeNode node in nodes)
            {
                ClearNodes(node.Nodes);
            }

            nodes.Clear();
        }

        private void tbxAutoTextDesc_TextChanged(object sender, EventArgs e)
        {
            // Whitespace-only text counts as empty, which disables both buttons and removes any
            // results.
            if (string.IsNullOrEmpty(tbxAutoTextDesc.Text.Trim()))
            {
                btnSearch.Enabled = false;
                btnCancelSearch.Enabled = false;
                btnCancelSearch.Text = GUIIntercept.ApplyTranslation("Clear");
                ClearTree();
            }
            else
            {
                // A running search keeps Search off: the stored tree is enabled again once it ends.
                btnSearch.Enabled = mSearchTree.Enabled;
                btnCancelSearch.Enabled = true;
                btnCancelSearch.Text = GUIIntercept.ApplyTranslation("Clear");
            }
        }

        private void insertToolStripMenuItem_Click(object sender, EventArgs e)
        {
            TreeView TreeView = null;
            Control[] controls = this.Controls.Find("tvSearchResults", false);
            if (controls != null && controls.Length > 0)
            {
                TreeView = (TreeView)controls[0];
            }

            if (TreeView != null && TreeView.SelectedNode != null)
            {
                // Search always selects the first match, but an empty result tree has no selection
                // and inserts nothing.
                mSearchTree.Insert(TreeView.SelectedNode.Name, true, false);
            }
        }
        private void tvSearchResults_NodeMouseDoubleClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // Nodes tagged "LABEL" are not inserted, and e.Node.IsSelected limits the insert to a
            // double-click on the node that NodeMouseClick has just selected.
            if (((TreeView)sender).SelectedNode != null && ((TreeView)sender).SelectedNode.Tag.ToString() != "LABEL")
            {
                if (e.Node.IsSelected)
                {
                    mSearchTree.Insert(((TreeView)sender).SelectedNode.Name, true, false);
                }
            }
        }

        /// <summary>
        /// Selecting on every click, right-click included, makes the context menu's Insert act on
        /// the clicked node.
        /// </summary>
        private void tvSearchResults_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            ((TreeView)sender).SelectedNode = e.Node;
        }

        private void treeAfterSelect(object sender, TreeViewEventArgs e)
        {
            // Keeps the context menu's Insert disabled for "LABEL" nodes.
            if (e.Node.Tag.ToString() != "LABEL")
            {
                insertToolStripMenuItem.Enabled = true;
            }
            else
            {
                insertToolStripMenuItem.Enabled = false;
            }
        }

        private void btnCancelSearch_Click(object sender, EventArgs e)
        {
            // If we cancel the search thread or clear the current search results
            if (SearchThread != null && SearchThread.IsAlive)
            {
                //kill the thread
                SearchThread.Abort();

                //reset the enablement
                pbSearchProgress.Visible = false;
                btnSearch.Enabled = true;
                mSearchTree.Enabled = true;
                btnCancelSearch.Enabled = true;
                btnCancelSearch.Text = GUIIntercept.ApplyTranslation("Clear");
            }
            else
            {
                // In the clear branch, emptying the text can also raise
                // tbxAutoTextDesc_TextChanged. Both buttons are then explicitly disabled here.
                ClearTree();
                tbxAutoTextDesc.Text = string.Empty;

                btnSearch.Enabled = false;
                btnCancelSearch.Enabled = false;
            }
        }

        private void ClearTree()
        {
            TreeView TreeView = null;
            Control[] controls = this.Controls.Find("tvSearchResults", false);
            if (controls != null && controls.Length > 0)
            {
                TreeView = (TreeView)controls[0];
            }
            if (TreeView != null)
            {
                // The tree is hidden and emptied before it is removed, its handlers detached and
                // the control disposed. With no result tree present, nothing happens.
                TreeView.Visible = false;
                ClearNodes(TreeView.Nodes);
                this.Controls.Remove(TreeView);

                TreeView.AfterSelect -= new TreeViewEventHandler(this.treeAfterSelect);
                TreeView.NodeMouseClick -= new TreeNodeMouseClickEventHandler(this.tvSearchResults_NodeMouseClick);
                TreeView.NodeMouseDoubleClick -= new TreeNodeMouseClickEventHandler(this.tvSearchResults_NodeMouseDoubleClick);
                TreeView.Dispose();

                TreeView = null;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// AcceptButton makes Enter press Search, but only once typing has enabled it. Search and
        /// Clear both start disabled.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tbxAutoTextDesc = new TextboxLabel();
            this.lblDesc = new System.Windows.Forms.Label();
            this.btnSearch = new System.Windows.Forms.Button();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.btnCancelSearch = new System.Windows.Forms.Button();
            this.pbSearchProgress = new System.Windows.Forms.PictureBox();
            this.contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSearchProgress)).BeginInit();
            this.SuspendLayout();
            // 
            // tbxAutoTextDesc
            // 
            this.tbxAutoTextDesc.Location = new System.Drawing.Point(190, 24);
            this.tbxAutoTextDesc.Name = "tbxAutoTextDesc";
            this.tbxAutoTextDesc.Size = new System.Drawing.Size(179, 20);
            this.tbxAutoTextDesc.TabIndex = 132;
            this.tbxAutoTextDesc.TextChanged += new System.EventHandler(this.tbxAutoTextDesc_TextChanged);
            // 
            // lblDesc
            // 
            this.lblDesc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblDesc.AutoSize = true;
            this.lblDesc.BackColor = System.Drawing.Color.Transparent;
            this.lblDesc.Font = new System.Drawing.Font("Tahoma", 8.25F);
            this.lblDesc.Location = new System.Drawing.Point(12, 27);
            this.lblDesc.Name = "lblDesc";
            this.lblDesc.Size = new System.Drawing.Size(150, 13);
            this.lblDesc.TabIndex = 133;
            this.lblDesc.Text = "Standard Answer Description:";
            this.lblDesc.TextAlign = System.Drawing.ContentAlignment.BottomRight;
            // 
            // btnSearch
            // 
            this.btnSearch.Enabled = false;
            this.btnSearch.Location = new System.Drawing.Point(323, 62);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(75, 23);
            this.btnSearch.TabIndex = 138;
            this.btnSearch.Text = "Search";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(104, 26);
            // 
            // insertToolStripMenuItem
            // 
            this.insertToolStripMenuItem.AccessibleName = "UI";
            this.insertToolStripMenuItem.Enabled = false;
            this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
            this.insertToolStripMenuItem.Size = new System.Drawing.Size(103, 22);
            this.insertToolStripMenuItem.Text = "Insert";
            this.insertToolStripMenuItem.Click += new System.EventHandler(this.insertToolStripMenuItem_Click);
            // 
            // btnCancelSearch
            // 
            this.btnCancelSearch.Enabled = false;
            this.btnCancelSearch.Location = new System.Drawing.Point(404, 62);
            this.btnCancelSearch.Name = "btnCancelSearch";
            this.btnCancelSearch.Size = new System.Drawing.Size(75, 23);
            this.btnCancelSearch.TabIndex = 139;
            this.btnCancelSearch.Text = "Clear";
            this.btnCancelSearch.UseVisualStyleBackColor = true;
            this.btnCancelSearch.Click += new System.EventHandler(this.btnCancelSearch_Click);
            // 
            // pbSearchProgress
            // 
            this.pbSearchProgress.BackColor = System.Drawing.Color.White;
            this.pbSearchProgress.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pbSearchProgress.Image = global::r2ReportingController.Properties.Resources.SearchProgress;
            this.pbSearchProgress.Location = new System.Drawing.Point(178, 271);
            this.pbSearchProgress.Name = "pbSearchProgress";
            this.pbSearchProgress.Size = new System.Drawing.Size(135, 19);
            this.pbSearchProgress.TabIndex = 140;
            this.pbSearchProgress.TabStop = false;
            this.pbSearchProgress.Visible = false;
            // 
            // SearchForm
            // 
            this.AcceptButton = this.btnSearch;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(491, 482);
            this.Controls.Add(this.btnCancelSearch);
            this.Controls.Add(this.btnSearch);
            this.Controls.Add(this.lblDesc);
            this.Controls.Add(this.pbSearchProgress);
            this.Controls.Add(this.tbxAutoTextDesc);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SearchForm";
            this.Text = "Auto Text Search";
            this.contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbSearchProgress)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
