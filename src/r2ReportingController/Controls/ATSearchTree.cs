/*
 * Builds a read-only tree of auto texts, grouped into personal and organizational sets, for the
 * current person and study codes. Populate caches the person key and study code keys and calls
 * BuildTreeNodes only when either has changed. The Load overrides read the shared auto text
 * dataset and add nodes through AddAutoTextToNodesCollection, or through gray 'All' roots that
 * group texts by procedure code into mTreeNodes. Only auto texts whose type equals the configured
 * document content type are taken for the personal sets. Every auto text node gets the shared
 * regular font and the auto text tag.
 */
namespace r2ReportingController.Controls {
    using static Velneto.RISr2.Datastore.WebReference.AutoText;
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using Velneto.RISr2.Configuration;
    using Velneto.RISr2.Logging;
    using Velneto.RISr2.Lib.util;
    using Velneto.RISr2.r2Common.Controls;
    using Velneto.RISr2.r2Common.Utils;
    using Velneto.RISr2.ReportingController;

    /// <summary>
    /// Summary description for ATSearchTree.
    /// </summary>
    public class ATSearchTree : AT, IComponents
    {
        /// <summary>
        /// Constructor
        /// </summary>
        public ATSearchTree()
        {
            // Creates the components container, which Dispose later checks before freeing the tree
            // font.
            InitializeComponent();

            // These five entries are removed, so the context menu keeps only the items these
            // removals leave.
            contextMenuStrip1.Items.Remove(newToolStripMenuItem);
            contextMenuStrip1.Items.Remove(editToolStripMenuItem);
            contextMenuStrip1.Items.Remove(searchToolStripMenuItem);
            contextMenuStrip1.Items.Remove(deleteToolStripMenuItem);
            contextMenuStrip1.Items.Remove(previewToolStripMenuItem);

            // Regular-style copy of the tree's font, given to every auto text node and freed in
            // Dispose.
            mTreeFont = new Font(treeView.Font, FontStyle.Regular);
        }

        #region Public methods
        /// <summary>
        /// Populate the investigation tree
        /// </summary>
        /// <param name="aStudyCodeKeys">The currently study code keys</param>
        public override void Populate(List<decimal> aStudyCodeKeys)
        {
            Logger.Log(101854);

            // Compares the cached person key with the director's current one before overwriting
            // it, so a change of user forces a rebuild.
            bool reload = mPersonKey != ReportingDirector.getInstance().PersonKey;
            mPersonKey = ReportingDirector.getInstance().PersonKey;

            // The cached codes are replaced whatever the comparison gives, so the next call
            // compares against this list.
            bool codesChanged = !ListHelper.ScrambledEquals(mStudyCodeKeys, aStudyCodeKeys);
            mStudyCodeKeys = aStudyCodeKeys;

            // With the same person and an equal code list, the existing tree is kept and no nodes
            // are rebuilt.
            if (reload || codesChanged)
            {
                BuildTreeNodes();
            }
        }

        #endregion Public methods

        #region Organization / Personal

        /// <summary>
        /// Load the personal procedures
        /// </summary>
        protected override void LoadPersonalProcedure()
        {
            Logger.Log(101852);

            // With no study codes the filter would end in an empty 'in ()' list, so no
            // procedure-linked personal texts are loaded.
            if (mStudyCodeKeys.Count > 0)
            {
                StringBuilder filter = new StringBuilder();
                string strCodes = String.Empty;

                foreach (AUTO_TEXT_X_PERSONRow personalRow in CurrentPersonATRows)
                {
                    // Assumes every personal link key has a matching AUTO_TEXT row in the full
                    // dataset.
                    AUTO_TEXTRow row = mDSAutoTextAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(personalRow.AUTO_TEXT_KEY);
                    if (row.AUTO_TEXT_TYPE_KEY == GUIConfiguration.getInstance().DocumentContentAutotext)
                    {
                        // Keys 12 and 15 give "12, 15", so for auto text 7 the filter reads "<key
                        // column> = 7 and <code column> in (12, 15)".
                        strCodes = String.Join(", ", mStudyCodeKeys.ToArray().Select(p => p.ToString()).ToArray());
                        filter.Append(mDSAutoTextAll.AUTO_TEXT_X_SPS.AUTO_TEXT_KEYColumn.ColumnName);
                        filter.Append(" = ");
                        filter.Append(personalRow.AUTO_TEXT_KEY);
                        filter.Append(" and ");
                        filter.Append(mDSAutoTextAll.AUTO_TEXT_X_SPS.SPS_CODE_KEYColumn.ColumnName);
                        filter.Append(" in (");
                        filter.Append(strCodes);
                        filter.Append(")");

                        // One AUTO_TEXT_X_SPS row that links this text to any current study code
                        // is enough to show it.
                        if (mDSAutoTextAll.AUTO_TEXT_X_SPS.Select(filter.ToString()).Length > 0)
                        {
                            // The voice command is updated for each text just before it is added
                            // to the tree.
                            ReportingDirector.getInstance().UpdateVoiceCommand(row, false);
                            AddAutoTextToNodesCollection(row);
                        }
                    }
                    // Clears the builder for the next row; without this, one row's condition would
                    // run into the next row's.
                    if (filter.Length > 0)
                        filter.Remove(0, filter.Length);
                }
            }
        }

        /// <summary>
        /// Load the personal auto texts
        /// </summary>
        protected override void LoadPersonal()
        {
            Logger.Log(101850);

            foreach (AUTO_TEXT_X_PERSONRow personalRow in CurrentPersonATRows)
            {
                AUTO_TEXTRow row = mDSAutoTextAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(personalRow.AUTO_TEXT_KEY);
                if (row.AUTO_TEXT_TYPE_KEY == GUIConfiguration.getInstance().DocumentContentAutotext)
                {
                    // Takes only personal texts with no procedure links, the texts
                    // LoadPersonalProcedure never matches.
                    if (row.GetAUTO_TEXT_X_SPSRows().Length == 0)
                    {
                        ReportingDirector.getInstance().UpdateVoiceCommand(row, false);
                        AddAutoTextToNodesCollection(row);
                    }
                }
            }
        }

        /// <summary>
        /// Load the personal autotexts in an 'All' node
        /// </summary>
        protected override void LoadPersonalAll()
        {
            Logger.Log(101851);

            // A new root on each call, so repeated loads never mix in earlier children.
            mATPersonalAll = new TreeNode();
            
            foreach (AUTO_TEXT_X_PERSONRow personalRow in CurrentPersonATRows)
            {
                AUTO_TEXTRow row = mDSAutoTextAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(personalRow.AUTO_TEXT_KEY);
                if (row.AUTO_TEXT_TYPE_KEY == GUIConfiguration.getInstance().DocumentContentAutotext)
                {
                    TreeNode node = null;
                    foreach (AUTO_TEXT_X_SPSRow spsRow in row.GetAUTO_TEXT_X_SPSRows())
                    {
                        // Procedure nodes use the SPS code key as their node key, so each code
                        // gets one group node that later texts reuse.
                        if (mATPersonalAll.Nodes.ContainsKey(spsRow.SPS_CODE_KEY.ToString()))
                            node = mATPersonalAll.Nodes[mATPersonalAll.Nodes.IndexOfKey(spsRow.SPS_CODE_KEY.ToString())];
                        else
                        {
                            // A new group node shows the procedure name and carries the label tag,
                            // which marks it as a heading and not a text.
                            node = mATPersonalAll.Nodes.Add(spsRow.SPS_CODE_KEY.ToString(), ReportingHelper.getInstance().GetProcedureName(spsRow.SPS_CODE_KEY));
                            node.ForeColor = Color.Gray;
                            node.Tag = mNodeTypeLabel;
                        }
                        // A text linked to several codes is added once under each code's group.
                        AddAutoTextToNode(node, row).ForeColor = Color.Gray;
                    }
                }
            }

            mATPersonalAll.Text = mAllPersonalName;
            mATPersonalAll.Tag = mNodeTypeLabel;
            mATPersonalAll.ForeColor = Color.Gray;

            // An 'All' root with no groups is left out of the tree.
            if (mATPersonalAll.Nodes.Count > 0)
                mTreeNodes.Add(mATPersonalAll);
            // The field only holds the root while it is being built.
            mATPersonalAll = null;
        }

        /// <summary>
        /// Load the organizational procedures
        /// </summary>
        protected override void LoadOrgProcedure()
        {
            Logger.Log(101849);

            if (mStudyCodeKeys.Count > 0)
            {
                StringBuilder filter = new StringBuilder();
                string strCodes = String.Empty;

                foreach (AUTO_TEXTRow row in ATRows)
                {
                    // Organizational texts are those with no personal link rows; the filter below
                    // matches the personal procedure filter.
                    if (row.GetAUTO_TEXT_X_PERSONRows().Length == 0)
                    {
                        strCodes = String.Join(", ", mStudyCodeKeys.ToArray().Select(p => p.ToString()).ToArray());
                        filter.Append(mDSAutoTextAll.AUTO_TEXT_X_SPS.AUTO_TEXT_KEYColumn.ColumnName);
                        filter.Append(" = ");
                        filter.Append(row.AUTO_TEXT_KEY);
                        filter.Append(" and ");
                        filter.Append(mDSAutoTextAll.AUTO_TEXT_X_SPS.SPS_CODE_KEYColumn.ColumnName);
                        filter.Append(" in (");
                        filter.Append(strCodes);
                        filter.Append(")");

                        if (mDSAutoTextAll.AUTO_TEXT_X_SPS.Select(filter.ToString()).Length > 0)
                        {
                            ReportingDirector.getInstance().UpdateVoiceCommand(row, false);
                            AddAutoTextToNodesCollection(row);
                        }
                    }
                    if (filter.Length > 0)
                        filter.Remove(0, filter.Length);
                }
            }
        }

        /// <summary>
        /// Load the organization auto texts
        /// </summary>
        protected override void LoadOrg()
        {
            Logger.Log(101847);

            foreach (AUTO_TEXTRow row in ATRows)
            {
                if (row.GetAUTO_TEXT_X_PERSONRows().Length == 0)
                {
                    // Takes only organizational texts with no procedure links.
                    if (row.GetAUTO_TEXT_X_SPSRows().Length == 0)
                    {
                        ReportingDirector.getInstance().UpdateVoiceCommand(row, false);
                        AddAutoTextToNodesCollection(row);
                    }
                }
            }
        }

        /// <summary>
        /// Load the organization auto texts in an All node
        /// </summary>
        protected override void LoadOrgAll()
        {
            Logger.Log(101848);

            mATOrgAll = new TreeNode();

            // Mirrors LoadPersonalAll, but takes organizational rows and does no type check.
            foreach (AUTO_TEXTRow row in ATRows)
            {
                if (row.GetAUTO_TEXT_X_PERSONRows().Length == 0)
                {
                    TreeNode node = null;
                    foreach (AUTO_TEXT_X_SPSRow spsRow in row.GetAUTO_TEXT_X_SPSRows())
                    {
                        if (mATOrgAll.Nodes.ContainsKey(spsRow.SPS_CODE_KEY.ToString()))
                            node = mATOrgAll.Nodes[mATOrgAll.Nodes.IndexOfKey(spsRow.SPS_CODE_KEY.ToString())];
                        else
                        {
                            node = mATOrgAll.Nodes.Add(spsRow.SPS_CODE_KEY.ToString(), ReportingHelper.getInstance().GetProcedureName(spsRow.SPS_CODE_KEY));
                            node.ForeColor = Color.Gray;
                            node.Tag = mNodeTypeLabel;
                        }
                        AddAutoTextToNode(node, row).ForeColor = Color.Gray;
                    }
                }
            }

            // The root's text, color and tag are set after its children, and an empty root is
            // dropped below.
            mATOrgAll.Text = mAllOrganizationalName;
            mATOrgAll.ForeColor = Color.Gray;
            mATOrgAll.Tag = mNodeTypeLabel;

            if (mATOrgAll.Nodes.Count > 0)
                mTreeNodes.Add(mATOrgAll);
            mATOrgAll = null;
        }

        protected override void CompleteLoadTree()
        {
            
        }

        #endregion Organization / Personal

        #region Private Methods

        /// <summary>
        /// Add an auto text to a parent node
        /// </summary>
        /// <param name="aNode"></param>
        /// <param name="aRow"></param>
        /// <returns></returns>
        private TreeNode AddAutoTextToNode(TreeNode aNode, AUTO_TEXTRow aRow)
        {
            // The auto text key serves as the node key, so the same text can sit once under each
            // parent.
            TreeNode node = aNode.Nodes.Add(aRow.AUTO_TEXT_KEY.ToString(), aRow.NAME);
            node.NodeFont = mTreeFont;
            node.Name = aRow.AUTO_TEXT_KEY.ToString();
            // The auto text tag sets these nodes apart from the label-tagged group and root nodes.
            node.Tag = mNodeTypeAutoText;
            return node;
        }

        #endregion Private Methods

        #region Public Properties

        /// <summary>
        /// Interface that requires the Container implement a Dispose method
        /// </summary>
        public System.ComponentModel.IContainer Components
        {
            get
            {
                // Exposes the designer container created in InitializeComponent.
                return components;
            }
        }

        #endregion Public Properties

        #region Component Designer generated code

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The font is freed only in this branch, so it is disposed on explicit disposal and
            // never from the finalizer path.
            if (disposing && (components != null))
            {
                components.Dispose();
                mTreeFont.Dispose();
            }
            // The base class disposes its own resources after this class's.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }
        #endregion

        /// <summary>
        /// Owned by this control and disposed with it.
        /// </summary>
        private System.Drawing.Font mTreeFont;

        /// <summary>
        /// Hold the 'All' roots only while LoadPersonalAll and LoadOrgAll build them; null at all
        /// other times.
        /// </summary>
        private TreeNode mATPersonalAll = null;
        private TreeNode mATOrgAll = null;
        private System.ComponentModel.IContainer components = null;
    }
}
