/*
 * Lists active report templates for the current exam in a tree and inserts the chosen one through
 * the reporting director. Populate stores an exam context and a list of document type keys, then
 * calls Refresh. Refresh fills the tree only when preferences and two permission checks allow it
 * and the control is enabled, visible and has a context; otherwise, if allowed and enabled, it
 * saves the arguments so VisibleChanged can populate later. Templates come from the procedure
 * code's document links, plus the study series' links when the requested procedure has a series.
 * Insert, by menu or double-click, refuses addended or signed reports and asks before replacing an
 * existing document.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Velneto.RISr2.UI.Main_Components.DataWindowViewers;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.Datastore;

namespace r2ReportingController.Controls
{
    public class RPTTemplateSelect : UserControl, IComponents
    {
        #region Variables
        /// <summary>
        /// Document lookup for the procedure code. It is replaced on each refresh, and its table's
        /// column names are also used to build the series filter.
        /// </summary>
        Velneto.RISr2.Datastore.WebReference.Document dsDocument = new Velneto.RISr2.Datastore.WebReference.Document();
        /// <summary>
        /// Study series row for the requested procedure, used to label series templates; it is
        /// filled only when the procedure has a series key.
        /// </summary>
        Velneto.RISr2.Datastore.WebReference.StudySeries wStudySeriesDS = new Velneto.RISr2.Datastore.WebReference.StudySeries();
        /// <summary>
        /// SPS code table, loaded only when there is a template to show, and used to label
        /// procedure templates.
        /// </summary>
        Velneto.RISr2.Datastore.WebReference.SPSCodes _SPSCodes = new Velneto.RISr2.Datastore.WebReference.SPSCodes();
        /// <summary>
        /// Emptied each time Refresh fills the tree, so the count check works when the exam has no
        /// study series; otherwise it holds the rows of the exam's series.
        /// </summary>
        private Velneto.RISr2.Datastore.WebReference.Document.DOCUMENTRow[] wSeriesDocumentsRows
            = new Velneto.RISr2.Datastore.WebReference.Document.DOCUMENTRow[0];
        /// <summary>
        /// Set by insertTemplate from the selected node's tag just before the insert.
        /// </summary>
        public TemplatePickerItem SelectedTemplatePickerItem;
        private RISContext mDSC = null;
        /// <summary>
        /// True when Refresh was asked to fill the tree while the control was hidden or had no
        /// context; the VisibleChanged handler then repopulates.
        /// </summary>
        private bool mPendingPopulate = false;
        /// <summary>
        /// Copies of the Populate arguments, kept for that deferred populate.
        /// </summary>
        private RISContext _DSC = null;
        private string _DocType = String.Empty;
        /// <summary>
        /// Raw list of document type keys pasted into the filter's "in (...)" clause, so it must be
        /// comma-separated keys, for example "3, 7".
        /// </summary>
        private string mDocumentType = string.Empty;
        #endregion Variables
        #region Constructors
        public RPTTemplateSelect()
        {
            InitializeComponent();
            // Insert stays disabled until a node is selected.
            this.insertToolStripMenuItem.Enabled = false;
            this.ContextMenuStrip = this.contextMenuStrip1;
        }
        #endregion Constructors
        #region Populate Methods
        /// <summary>
        /// Stores the arguments first, so a deferred refresh and the insert handler both use this
        /// context.
        /// </summary>
        public void Populate(RISContext aDSC, string aDocumentType)
        {
            mDSC = aDSC;
            mDocumentType = aDocumentType;
            this.Refresh();
        }
        /// <summary>
        /// Timed through PerformanceLogger; the finally block logs the elapsed milliseconds even
        /// after an early return or an exception.
        /// </summary>
        public void Refresh()
        {
            Velneto.RISr2.Lib.PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId + " RPTTemplateSelect Refresh started");
            System.Diagnostics.Stopwatch curWatch = new System.Diagnostics.Stopwatch();
            curWatch.Start();
            try
            {
                // Leaves the tree as it is when the report helper or template preference is off,
                // or when the user lacks either OpenForm permission; no deferred populate is set
                // up in that case.
                if ((!Velneto.RISr2.r2Common.Utils.UserPreferenceContainer.getInstance().ShowReportHelper || Velneto.RISr2.r2Common.Login.AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.OpenForm") != Velneto.RISr2.r2Common.Login.AuthLevelEnum.Enabled
                    || !Velneto.RISr2.r2Common.Utils.UserPreferenceContainer.getInstance().ShowTemplates) || Velneto.RISr2.r2Common.Login.AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.Reporting.ReportingSelections.OpenForm") != Velneto.RISr2.r2Common.Login.AuthLevelEnum.Enabled)
                    return;

                // A disabled control keeps its old nodes and does not defer a populate.
                if (!this.Enabled)
                    return;
                // if this window is visible, populate it, otherwise store the dataset so we can populate it when it becomes visible
                if (this.Visible && mDSC != null)
                {
                    mPendingPopulate = false;
                    if (tvTemplates != null)
                    {
                        this.tvTemplates.Nodes.Clear();
                    }
                    // The performed procedure's code key is used when present; when it is null,
                    // the first scheduled procedure's code key is used instead.
                    decimal wProcedure = mDSC.DSC.ppsDetail.PPS[0].IsPPS_CODE_KEYNull() ? mDSC.DSC.spsDetail.SPS[0].SPS_CODE_KEY : mDSC.DSC.ppsDetail.PPS[0].PPS_CODE_KEY;
                    Velneto.RISr2.Datastore.WebReference.ReportTemplate ReportTemplate = new Velneto.RISr2.Datastore.WebReference.ReportTemplate();
                    ReportTemplate = (Velneto.RISr2.Datastore.WebReference.ReportTemplate)RISDataStore.getInstance().getLookupTable(ReportTemplate.DataSetName);
                    Velneto.RISr2.Datastore.WebReference.Document.DOCUMENTRow[] wDocumentsRows;
                    // Series templates are only loaded when the requested procedure has a series
                    // key, so an exam without a series shows none.
                    wSeriesDocumentsRows = new Velneto.RISr2.Datastore.WebReference.Document.DOCUMENTRow[0];
                    if (!mDSC.DSC.spsDetail.REQUESTED_PROCEDURE[0].IsSTUDY_SERIES_KEYNull())
                    {
                        RISDataStore.getInstance().getLookupTable(wStudySeriesDS, wStudySeriesDS.STUDY_SERIES, Velneto.RISr2.Datastore.DSDetails.StudySeries.STUDY_SERIES.STUDY_SERIES_KEYColumn,
                            mDSC.DSC.spsDetail.REQUESTED_PROCEDURE[0].STUDY_SERIES_KEY);
                        Velneto.RISr2.Datastore.WebReference.Document tmpSeriesDS = new Velneto.RISr2.Datastore.WebReference.Document();
                        RISDataStore.getInstance().getLookupTable(tmpSeriesDS, dsDocument.DOCUMENT_X_STUDY_SERIES, dsDocument.DOCUMENT_X_STUDY_SERIES.STUDY_SERIES_KEYColumn, mDSC.DSC.spsDetail.REQUESTED_PROCEDURE[0].STUDY_SERIES_KEY);
                        // Example: the type list "3, 7" gives the filter "<type column> in (3, 7)
                        // AND <active column> = 'Y'", which keeps only active documents of those
                        // types.
                        wSeriesDocumentsRows = (Velneto.RISr2.Datastore.WebReference.Document.DOCUMENTRow[])tmpSeriesDS.DOCUMENT.Select(dsDocument.DOCUMENT.DOCUMENT_TYPE_KEYColumn.ColumnName + " in (" + mDocumentType + ") AND " + dsDocument.DOCUMENT.ACTIVEColumn.ColumnName + " = 'Y'");

                    }
                    // A new dataset each refresh, so documents of an earlier procedure are not
                    // kept.
                    dsDocument = new Velneto.RISr2.Datastore.WebReference.Document();
                    RISDataStore.getInstance().getLookupTable(dsDocument, dsDocument.DOCUMENT_X_SPS_CODE, dsDocument.DOCUMENT_X_SPS_CODE.SPS_CODE_KEYColumn, wProcedure);
                    wDocumentsRows = (Velneto.RISr2.Datastore.WebReference.Document.DOCUMENTRow[])dsDocument.DOCUMENT.Select(dsDocument.DOCUMENT.DOCUMENT_TYPE_KEYColumn.ColumnName + " in (" + mDocumentType + ") AND " + dsDocument.DOCUMENT.ACTIVEColumn.ColumnName + " = 'Y'");

                    // When neither source yields a row, the tree stays empty and the SPS code
                    // table is not loaded.
                    if (wDocumentsRows.Length + wSeriesDocumentsRows.Length > 0)
                    {
                        RISDataStore.getInstance().loadLookupTable(_SPSCodes);
                        foreach (Velneto.RISr2.Datastore.WebReference.Document.DOCUMENTRow wDocumentRow in wDocumentsRows)
                        {
                            // Every procedure template gets the same prefix. For example,
                            // procedure 42 described as Chest gives the prefix "(42) Chest" and
                            // the node text "(42) Chest - <description>".
                            string wSPSDesc = _SPSCodes.SPS_CODE.FindBySPS_CODE_KEY(wProcedure).DESCRIPTION;
                            TemplatePickerItem wPickerItem = new TemplatePickerItem(wDocumentRow, "(" + wProcedure + ") " + wSPSDesc);
                            TreeNode wNode = new TreeNode();
                            wNode.Tag = wPickerItem;
                            wNode.Text = wPickerItem.ToString();
                            this.tvTemplates.Nodes.Add(wNode);
                        }
                        foreach (Velneto.RISr2.Datastore.WebReference.Document.DOCUMENTRow wDocumentRow in wSeriesDocumentsRows)
                        {
                            // A series template gets a node only when the series lookup returned a
                            // row; that first row's description becomes its prefix.
                            if(wStudySeriesDS.STUDY_SERIES.Count > 0)
                            { 
                                TemplatePickerItem wPickerItem = new TemplatePickerItem(wDocumentRow, wStudySeriesDS.STUDY_SERIES[0].DESCRIPTION);
                                TreeNode wNode = new TreeNode();
                                wNode.Tag = wPickerItem;
                                wNode.Text = wPickerItem.ToString();
                                this.tvTemplates.Nodes.Add(wNode);
                            }
                        }
                    }
                }
                else
                {
                    // store the parameters so it can be populated when it becomes visible
                    _DSC = mDSC;
                    _DocType = mDocumentType;
                    mPendingPopulate = true;
                }
                // Runs after both the fill branch and the deferred branch.
                this.tvTemplates.BorderStyle = BorderStyle.None;
            }
            finally
            {
                Velneto.RISr2.Lib.PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId + " RPTTemplateSelect Refresh finished and took: " + curWatch.ElapsedMilliseconds);
                curWatch.Stop();
                curWatch = null;
            }
        }
        #endregion Populate Methods
        #region Context Menu Event Handlers
        /// <summary>
        /// Enables Insert once a node is selected; nothing in this class disables it again.
        /// </summary>
        protected virtual void tvTemplatesAfterSelect(object sender, TreeViewEventArgs e)
        {
            if (tvTemplates.SelectedNode.Index > -1)
                this.insertToolStripMenuItem.Enabled = true;
        }
        /// <summary>
        /// Also wired to the tree's double-click. Refuses when the report has an addendum, or when
        /// it is signed at the configured sign level, shown by a non-null verifier key for that
        /// level; any other sign level skips the signature check.
        /// </summary>
        private void insertToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (mDSC.DSC.reportDetail != null && mDSC.DSC.reportDetail.REPORT.Count > 0)
            {
                if (mDSC.DSC.reportDetail.REPORT[0].ADDENDUM.Equals("Y"))
                {
                    Velneto.RISr2.r2Common.Controls.MessageBoxCS.Show("You cannot change the template on a report that contains an addendum.");
                    return;
                }
                if (Velneto.RISr2.r2Common.Utils.GUIConfiguration.getInstance().SignLevel == Velneto.RISr2.r2Common.Utils.GUIConfiguration.getInstance().Signed1StatusKey)
                {
                    if (!mDSC.DSC.reportDetail.REPORT[0].IsVERIFIED1_BY_RESOURCE_ID_KEYNull())
                    {
                        Velneto.RISr2.r2Common.Controls.MessageBoxCS.Show("You cannot change the template on an exam that has been signed off.");
                        return;
                    }
                }
                else if (Velneto.RISr2.r2Common.Utils.GUIConfiguration.getInstance().SignLevel == Velneto.RISr2.r2Common.Utils.GUIConfiguration.getInstance().Signed2StatusKey)
                {
                    if (!mDSC.DSC.reportDetail.REPORT[0].IsVERIFIED2_BY_RESOURCE_ID_KEYNull())
                    {
                        Velneto.RISr2.r2Common.Controls.MessageBoxCS.Show("You cannot change the template on an exam that has been signed off.");
                        return;
                    }
                }
                else if (Velneto.RISr2.r2Common.Utils.GUIConfiguration.getInstance().SignLevel == Velneto.RISr2.r2Common.Utils.GUIConfiguration.getInstance().Signed3StatusKey)
                {
                    if (!mDSC.DSC.reportDetail.REPORT[0].IsVERIFIED3_BY_RESOURCE_ID_KEYNull())
                    {
                        Velneto.RISr2.r2Common.Controls.MessageBoxCS.Show("You cannot change the template on an exam that has been signed off.");
                        return;
                    }
                }
            }
            // Inserts without asking when there is no report yet, when the report row is new and
            // the reporting system says it is saved, or when the reporting system has no document.
            // Otherwise the user must confirm the replacement.
            if (mDSC.DSC.reportDetail == null || mDSC.DSC.reportDetail.REPORT.Count == 0 ||
                (Velneto.RISr2.ReportingController.ReportingDirector.getInstance().ReportingSystem.Saved && mDSC.DSC.reportDetail.REPORT[0].RowState == System.Data.DataRowState.Added) ||
                Velneto.RISr2.ReportingController.ReportingDirector.getInstance().ReportingSystem.Document == null //fallback if there has been any problems with saving the report
                )
            {
                this.insertTemplate();
            }
            else
            {
                if (Velneto.RISr2.r2Common.Controls.MessageBoxCS.Show("Would you like to replace the current document with the selected template?",
                                                       "Replace Template", MessageBoxButtons.YesNo, MessageBoxIcon.Question, MessageBoxDefaultButton.Button1, true) == DialogResult.Yes)
                {
                    this.insertTemplate();
                }
            }
        }
        #endregion Context Menu Event Handlers

        /// <summary>
        /// Passes the selected item's document key, as a string, to
        /// ReportingDirector.InsertTemplate, but only when a reporting system is loaded and it is
        /// not read-only.
        /// </summary>
        private void insertTemplate()
        {
            try
            {
                // With no selection, or a tag that is not a TemplatePickerItem, this throws; the
                // catch shows an error and inserts nothing.
                SelectedTemplatePickerItem = (TemplatePickerItem)tvTemplates.SelectedNode.Tag;
            }
            catch (Exception)
            {
                System.Windows.Forms.MessageBox.Show("Error retrieving Template");
                return;
            }

            if (Velneto.RISr2.ReportingController.ReportingDirector.getInstance().ReportingSystem == null)
            {
                System.Windows.Forms.MessageBox.Show("Cannot insert Template. No reporting systems are loaded.");
            }
            else if (Velneto.RISr2.ReportingController.ReportingDirector.getInstance().ReportingSystem.ReadOnly)
            {
                System.Windows.Forms.MessageBox.Show("Cannot insert Template. Document is locked");
            }
            else
            {
                Velneto.RISr2.ReportingController.ReportingDirector.getInstance().InsertTemplate(this.SelectedTemplatePickerItem._DocumentKey.ToString());
            }
        }
        /// <summary>
        /// Runs on both show and hide. A hide with a populate pending only sets the flag again, and
        /// the next show fills the tree.
        /// </summary>
        private void RPTTemplateSelect_VisibleChanged(object sender, EventArgs e)
        {
            if (mPendingPopulate && _DSC != null && _DocType != null)
                this.Populate(_DSC, _DocType);
        }

        #region IComponents Members
        public System.ComponentModel.IContainer Components
        {
            get { return components; }
        }
        #endregion

        #region Designer
        private Velneto.RISr2.r2Common.Controls.TreeView tvTemplates;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem insertToolStripMenuItem;
        private System.ComponentModel.IContainer components = null;

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tvTemplates = new Velneto.RISr2.r2Common.Controls.TreeView();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tvTemplates
            // 
            this.tvTemplates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tvTemplates.Location = new System.Drawing.Point(0, 0);
            this.tvTemplates.Name = "tvTemplates";
            this.tvTemplates.SelectionBackColor = System.Drawing.SystemColors.Highlight;
            this.tvTemplates.SelectionMode = Velneto.RISr2.r2Common.Controls.TreeViewSelectionMode.SingleSelect;
            this.tvTemplates.Size = new System.Drawing.Size(226, 150);
            this.tvTemplates.TabIndex = 0;
            this.tvTemplates.DoubleClick += new System.EventHandler(this.insertToolStripMenuItem_Click);
            this.tvTemplates.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvTemplatesAfterSelect);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.AccessibleName = "UI";
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.insertToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(115, 26);
            // 
            // insertToolStripMenuItem
            // 
            this.insertToolStripMenuItem.AccessibleName = "UI";
            this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
            this.insertToolStripMenuItem.Size = new System.Drawing.Size(114, 22);
            this.insertToolStripMenuItem.Text = "Insert";
            this.insertToolStripMenuItem.Click += new System.EventHandler(this.insertToolStripMenuItem_Click);
            // 
            // RPTTemplateSelect
            // 
            this.AccessibleName = "UI";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.tvTemplates);
            this.Name = "RPTTemplateSelect";
            this.Size = new System.Drawing.Size(226, 150);
            this.VisibleChanged += new System.EventHandler(this.RPTTemplateSelect_VisibleChanged);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion Designer
    }
    /// <summary>
    /// Snapshot of one document row plus its template name, stored as a tree node's tag; ToString
    /// supplies the node text.
    /// </summary>
    public class TemplatePickerItem
    {
        public decimal _DocumentKey;
        public decimal _AutoTextKey;
        public decimal _TemplateKey;
        public string _TemplateName;
        public string _Description;
        public string _PrefixDescription;

        public TemplatePickerItem(Velneto.RISr2.Datastore.WebReference.Document.DOCUMENTRow wDocumentRow, string aPrefix)
        {
            //Get additional data for this template
            Velneto.RISr2.Datastore.WebReference.ReportTemplate ds = new Velneto.RISr2.Datastore.WebReference.ReportTemplate();
            // Loads the report template lookup table for each item, to resolve the template name
            // from REPORT_TEMPLATE_KEY.
            RISDataStore.getInstance().loadLookupTable(ds);

            this._DocumentKey = wDocumentRow.DOCUMENT_KEY;
            this._AutoTextKey = wDocumentRow.AUTO_TEXT_KEY;
            this._TemplateKey = wDocumentRow.REPORT_TEMPLATE_KEY;
            this._TemplateName = ds.REPORT_TEMPLATE.FindByREPORT_TEMPLATE_KEY(this._TemplateKey).NAME;

            // A null description becomes empty, so ToString still yields text.
            this._Description = wDocumentRow.IsDESCRIPTIONNull() ? "" : wDocumentRow.DESCRIPTION;
            this._PrefixDescription = aPrefix;
        }

        #region ToString Function
        /// <summary>
        /// Joins the prefix and description with " - "; with an empty description, the text ends in
        /// " - ".
        /// </summary>
        public override string ToString()
        {
            return this._PrefixDescription + " - " + this._Description;
        }
        #endregion ToString Function
    }
}
