/*
 * Builds a tree of auto-text answers for the current person and study codes on top of the
 * inherited SA control. Populate stores the person key and study code keys and calls the inherited
 * BuildTreeNodes only when either has changed since the previous call. Personal rows come from
 * CurrentPersonSARows and must carry the standard-answer type key; organizational rows come from
 * SARows and have no person link. Procedure loaders keep answers linked to a current study code,
 * and plain loaders keep answers with no code link. The All loaders group every linked answer, in
 * gray, under per-procedure nodes beneath one root added to mTreeNodes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Text;
using System.Drawing;
using AUTO_TEXTRow = Velneto.RISr2.Datastore.WebReference.AutoText.AUTO_TEXTRow;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.ReportingController;
using System.Data;
using System.Linq;
using Velneto.RISr2.r2Common.Controls;



namespace r2ReportingController.Controls
{
    public class SASearchTree : SA, IComponents
    {
        /// <summary>
        /// Regular-style copy of the tree's font, given to every answer node; this class creates it
        /// and releases it in Dispose.
        /// </summary>
        private Font mTreeFont;
        #region Populate Methods
        public SASearchTree()
        {
            InitializeComponent();
            // Drops the new, edit, search, delete and preview items from the inherited context
            // menu.
            this.contextMenuStrip1.Items.Remove(this.newToolStripMenuItem);
            this.contextMenuStrip1.Items.Remove(this.editToolStripMenuItem);
            this.contextMenuStrip1.Items.Remove(this.searchToolStripMenuItem);
            this.contextMenuStrip1.Items.Remove(this.deleteToolStripMenuItem);
            this.contextMenuStrip1.Items.Remove(this.previewToolStripMenuItem);

            mTreeFont = new Font(this.treeView.Font, FontStyle.Regular);
        }

        /// <summary>
        /// Rebuilds only on change, so repeated calls with the same person and codes keep the
        /// existing nodes. Both values are stored before the rebuild check, so the next call
        /// compares against them even when nothing is rebuilt.
        /// </summary>
        public override void Populate(List<decimal> aStudyCodeKeys)
        {
            Velneto.RISr2.Logging.Logger.Log(101929m);
            bool lPersonHasChanged = (mPersonKey != ReportingDirector.getInstance().PersonKey);
            mPersonKey = ReportingDirector.getInstance().PersonKey;

            // ListHelper.ScrambledEquals decides whether the old and new code lists count as
            // equal; a difference in either the person or the codes triggers the rebuild.
            bool lCodesHaveChanged = (!Velneto.RISr2.Lib.util.ListHelper.ScrambledEquals(mStudyCodeKeys, aStudyCodeKeys));
            mStudyCodeKeys = aStudyCodeKeys;

            if (lPersonHasChanged || lCodesHaveChanged)
            {
                BuildTreeNodes();
            }

        }
        /// <summary>
        /// Adds each personal standard answer that is linked to at least one current study code,
        /// updating its voice command before adding it. Nothing is added when no study codes are
        /// set.
        /// </summary>
        protected override void LoadPersonalProcedure()
        {
            Velneto.RISr2.Logging.Logger.Log(101924m);
            if (mStudyCodeKeys.Count > 0)
            {
                StringBuilder wFilter = new StringBuilder();
                string wCodes = string.Empty;

                foreach (Velneto.RISr2.Datastore.WebReference.AutoText.AUTO_TEXT_X_PERSONRow wRow in CurrentPersonSARows)
                {
                    AUTO_TEXTRow wSA = mDSStandardReportAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(wRow.AUTO_TEXT_KEY);
                    if (wSA.AUTO_TEXT_TYPE_KEY == Velneto.RISr2.r2Common.Utils.GUIConfiguration.getInstance().DocumentContentStandardAnswer)
                    {
                        // Example: study code keys 12 and 34 give "12, 34", so for answer key 5
                        // the filter reads "<key column> = 5 and <code column> in (12, 34)".
                        wCodes = string.Join(", ", mStudyCodeKeys.ToArray().Select(p => p.ToString()).ToArray());

                        wFilter.Append(mDSStandardReportAll.AUTO_TEXT_X_SPS.AUTO_TEXT_KEYColumn.ColumnName);
                        wFilter.Append(" = ");
                        wFilter.Append(wRow.AUTO_TEXT_KEY);
                        wFilter.Append(" and ");
                        wFilter.Append(mDSStandardReportAll.AUTO_TEXT_X_SPS.SPS_CODE_KEYColumn.ColumnName);
                        wFilter.Append(" in (");
                        wFilter.Append(wCodes);
                        wFilter.Append(")");


                        // A single matching AUTO_TEXT_X_SPS row is enough: it means the answer
                        // applies to one of the exam's codes.
                        if (mDSStandardReportAll.AUTO_TEXT_X_SPS.Select(wFilter.ToString()).Length > 0)
                        {
                            ReportingDirector.getInstance().UpdateVoiceCommand(wSA, false);
                            AddStandardAnswerToTree(wSA);
                        }
                    }
                    // Clears the builder so the next row's filter does not append to this one;
                    // rows that fail the type check leave it empty already.
                    if (wFilter.Length > 0)
                    {
                        wFilter.Remove(0, wFilter.Length);
                    }

                }
            }
        }
        /// <summary>
        /// Adds personal standard answers that have no procedure-code links at all, so they are
        /// offered whatever the exam's codes are.
        /// </summary>
        protected override void LoadPersonal()
        {
            Velneto.RISr2.Logging.Logger.Log(101921m);
            foreach (Velneto.RISr2.Datastore.WebReference.AutoText.AUTO_TEXT_X_PERSONRow wRow in CurrentPersonSARows)
            {
                AUTO_TEXTRow wSA = mDSStandardReportAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(wRow.AUTO_TEXT_KEY);
                if (wSA.AUTO_TEXT_TYPE_KEY == Velneto.RISr2.r2Common.Utils.GUIConfiguration.getInstance().DocumentContentStandardAnswer)
                {
                    if (wSA.GetAUTO_TEXT_X_SPSRows().Length == 0)
                    {
                        ReportingDirector.getInstance().UpdateVoiceCommand(wSA, false);
                        AddStandardAnswerToTree(wSA);
                    }
                }
            }
        }
        /// <summary>
        /// Groups every personal standard answer under a gray node for each linked procedure code,
        /// so an answer linked to two codes appears under both. Voice commands are not updated
        /// here.
        /// </summary>
        protected override void LoadPersonalAll()
        {
            Velneto.RISr2.Logging.Logger.Log(101922m);
            // A fresh root on each call, so groups from a previous build do not carry over.
            mSAPersonalAll = new TreeNode();

            foreach (Velneto.RISr2.Datastore.WebReference.AutoText.AUTO_TEXT_X_PERSONRow wRow in CurrentPersonSARows)
            {
                AUTO_TEXTRow wSA = mDSStandardReportAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(wRow.AUTO_TEXT_KEY);
                if (wSA.AUTO_TEXT_TYPE_KEY == Velneto.RISr2.r2Common.Utils.GUIConfiguration.getInstance().DocumentContentStandardAnswer)
                {
                    TreeNode wNode = null;
                    foreach (Velneto.RISr2.Datastore.WebReference.AutoText.AUTO_TEXT_X_SPSRow wSX in wSA.GetAUTO_TEXT_X_SPSRows())
                    {
                        // Group nodes are keyed by the code key string. The first answer for a
                        // code creates its group, labelled with the procedure name, and later
                        // answers reuse that group.
                        if (mSAPersonalAll.Nodes.ContainsKey(wSX.SPS_CODE_KEY.ToString()))
                        {
                            wNode = mSAPersonalAll.Nodes[mSAPersonalAll.Nodes.IndexOfKey(wSX.SPS_CODE_KEY.ToString())];
                        }
                        else
                        {
                            wNode = mSAPersonalAll.Nodes.Add(wSX.SPS_CODE_KEY.ToString(), ReportingHelper.getInstance().GetProcedureName(wSX.SPS_CODE_KEY));
                            wNode.ForeColor = Color.Gray;
                            wNode.Tag = mNodeTypeLabel;
                        }

                        AddStandardAnswerToNode(wNode, wSA).ForeColor = Color.Gray;
                    }
                }
            }

            mSAPersonalAll.Text = mAllPersonalName;
            mSAPersonalAll.ForeColor = Color.Gray;
            mSAPersonalAll.Tag = mNodeTypeLabel;
            // An empty group is left out of the tree. The field is then cleared, because the root
            // lives on only through mTreeNodes.
            if (mSAPersonalAll.Nodes.Count > 0)
            {
                mTreeNodes.Add(mSAPersonalAll);
            }
            mSAPersonalAll = null;
        }
        /// <summary>
        /// Organizational counterpart of LoadPersonalProcedure, covering rows with no person link
        /// that are linked to a current study code. Unlike the personal loaders, it does not check
        /// the type key.
        /// </summary>
        protected override void LoadOrgProcedure()
        {
            Velneto.RISr2.Logging.Logger.Log(101920m);
            if (mStudyCodeKeys.Count > 0)
            {
                StringBuilder wFilter = new StringBuilder();
                string wCodes = string.Empty;


                foreach (AUTO_TEXTRow wSA in SARows)
                {
                    // A person link makes the answer personal, so the organizational loaders skip
                    // it.
                    if (wSA.GetAUTO_TEXT_X_PERSONRows().Length == 0)
                    {
                        wCodes = string.Join(", ", mStudyCodeKeys.ToArray().Select(p => p.ToString()).ToArray());

                        wFilter.Append(mDSStandardReportAll.AUTO_TEXT_X_SPS.AUTO_TEXT_KEYColumn.ColumnName);
                        wFilter.Append(" = ");
                        wFilter.Append(wSA.AUTO_TEXT_KEY);
                        wFilter.Append(" and ");
                        wFilter.Append(mDSStandardReportAll.AUTO_TEXT_X_SPS.SPS_CODE_KEYColumn.ColumnName);
                        wFilter.Append(" in (");
                        wFilter.Append(wCodes);
                        wFilter.Append(")");

                        if (mDSStandardReportAll.AUTO_TEXT_X_SPS.Select(wFilter.ToString()).Length > 0)
                        {
                            ReportingDirector.getInstance().UpdateVoiceCommand(wSA, false);
                            AddStandardAnswerToTree(wSA);
                        }
                    }
                    // Reset after every row, as in LoadPersonalProcedure.
                    if (wFilter.Length > 0)
                    {
                        wFilter.Remove(0, wFilter.Length);
                    }

                }
            }
        }
        /// <summary>
        /// Adds organizational answers that have neither a person link nor a procedure-code link.
        /// </summary>
        protected override void LoadOrg()
        {
            Velneto.RISr2.Logging.Logger.Log(101918m);
            foreach (AUTO_TEXTRow wSA in SARows)
            {
                if (wSA.GetAUTO_TEXT_X_PERSONRows().Length == 0)
                {
                    if (wSA.GetAUTO_TEXT_X_SPSRows().Length == 0)
                    {
                        ReportingDirector.getInstance().UpdateVoiceCommand(wSA, false);
                        AddStandardAnswerToTree(wSA);
                    }

                }

            }
        }
        /// <summary>
        /// Same grouping as LoadPersonalAll, applied to rows without a person link and placed under
        /// a root named mAllOrganizationalName.
        /// </summary>
        protected override void LoadOrgAll()
        {
            Velneto.RISr2.Logging.Logger.Log(101919m);
            mSAOrgAll = new TreeNode();

            foreach (AUTO_TEXTRow wSA in SARows)
            {
                if (wSA.GetAUTO_TEXT_X_PERSONRows().Length == 0)
                {
                    TreeNode wNode = null;
                    foreach (Velneto.RISr2.Datastore.WebReference.AutoText.AUTO_TEXT_X_SPSRow wSX in wSA.GetAUTO_TEXT_X_SPSRows())
                    {
                        if (mSAOrgAll.Nodes.ContainsKey(wSX.SPS_CODE_KEY.ToString()))
                        {
                            wNode = mSAOrgAll.Nodes[mSAOrgAll.Nodes.IndexOfKey(wSX.SPS_CODE_KEY.ToString())];
                        }
                        else
                        {
                            wNode = mSAOrgAll.Nodes.Add(wSX.SPS_CODE_KEY.ToString(), ReportingHelper.getInstance().GetProcedureName(wSX.SPS_CODE_KEY));
                            wNode.ForeColor = Color.Gray;
                            wNode.Tag = mNodeTypeLabel;
                        }


                        AddStandardAnswerToNode(wNode, wSA).ForeColor = Color.Gray;
                    }
                }
            }

            mSAOrgAll.Text = mAllOrganizationalName;
            mSAOrgAll.ForeColor = Color.Gray;
            mSAOrgAll.Tag = mNodeTypeLabel;
            if (mSAOrgAll.Nodes.Count > 0)
            {
                mTreeNodes.Add(mSAOrgAll);
            }
            mSAOrgAll = null;
        }
        protected override void CompleteLoadTree()
        {
        }
        #endregion Populate Methods

        #region HelperMethods
        /// <summary>
        /// Adds an answer node keyed and named by its auto-text key and showing its NAME. The node
        /// is returned so the All loaders can color it gray, and its mNodeTypeStandardAnswer tag
        /// sets it apart from group nodes tagged mNodeTypeLabel.
        /// </summary>
        private TreeNode AddStandardAnswerToNode(TreeNode aNode, AUTO_TEXTRow aRow)
        {
            TreeNode wNode = aNode.Nodes.Add(aRow.AUTO_TEXT_KEY.ToString(), aRow.NAME);
            wNode.NodeFont = mTreeFont;
            wNode.Name = aRow.AUTO_TEXT_KEY.ToString();
            wNode.Tag = mNodeTypeStandardAnswer;
            return wNode;
        }
        #endregion HelperMethods

        #region IComponents Members

        /// <summary>
        /// Exposes the designer container to satisfy IComponents.
        /// </summary>
        public System.ComponentModel.IContainer Components
        {
            get { return components;}
        }

        #endregion
        #region contextMenuStrip
        /// <summary>
        /// Roots built by LoadOrgAll and LoadPersonalAll; each is set at the start of its loader
        /// and set back to null at the end.
        /// </summary>
        TreeNode mSAOrgAll = null;
        TreeNode mSAPersonalAll = null;
        #endregion contextMenuStrip
        #region components
        private System.ComponentModel.IContainer components = null;
        #endregion components
        /// <summary>
        /// Disposes the container and the font this control created. InitializeComponent always
        /// sets components, so the font is released on a normal dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
                mTreeFont.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the container that Components returns and that Dispose checks.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        }

    }
}
