/*
 * Shows standard answers, which the user sees as "Normals", in a tree, and lets the user create,
 * edit, preview, delete, search and insert them. LoadDataSets reads the AUTOTEXT lookup table into
 * two row arrays, and the four Load methods with a body read those arrays, so it has to run before
 * them. Each of those methods picks answers by owner and by study codes, registers a voice command
 * for each answer it picks, and queues a tree node through AddStandardAnswerToTree. Populate
 * rebuilds the nodes only when the person or the study code list has changed. The menu handlers
 * change rows in the shared lookup data set and then call Repopulate.
 */
namespace Velneto.RISr2.ReportingController
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Diagnostics;
    using System.Drawing;
    using System.Linq;
    using System.Text;
    using System.Threading;
    using System.Windows.Forms;
    using Velneto.RISr2.Configuration;
    using Velneto.RISr2.Datastore;
    using Velneto.RISr2.Datastore.WebReference;
    using static Velneto.RISr2.Datastore.WebReference.AutoText;
    using Velneto.RISr2.Lib;
    using Velneto.RISr2.Lib.util;
    using Velneto.RISr2.Logging;
    using Velneto.RISr2.r2Common;
    using Velneto.RISr2.r2Common.ControlIntercept;
    using Velneto.RISr2.r2Common.Controls;
    using Velneto.RISr2.r2Common.Login;
    using Velneto.RISr2.r2Common.Utils;
    using r2ReportingController.Controls;

    /// <summary>
    /// Tree panel for standard answers; the Components property exposes its designer container
    /// through IComponents.
    /// </summary>
    public class SA : TreeBase, IComponents
    {
        /// <summary>
        /// Link rows whose RADIOLOGIST_PERSON_KEY matched mPersonKey when LoadDataSets last ran.
        /// </summary>
        protected AUTO_TEXT_X_PERSONRow[] CurrentPersonSARows;
        private IContainer components = null;
        /// <summary>
        /// AUTO_TEXT rows whose type key equals the configured DocumentContentStandardAnswer type.
        /// </summary>
        protected AUTO_TEXTRow[] SARows;

        /// <summary>
        /// Runs its own InitializeComponent before the base one, then sets node sorting and the
        /// StandardReport edit mode.
        /// </summary>
        public SA()
        {
            Logger.Log(101900m, "Loading Started:" + DateTime.Now.TimeOfDay);
            this.InitializeComponent();
            base.InitializeComponent();
            base.treeView.TreeViewNodeSorter = new NodeSorter();
            base.BorderStyle = BorderStyle.None;
            base.mEditMode = EditMode.StandardReport;
            Logger.Log(101900m, "Loading Finished:" + DateTime.Now.TimeOfDay);
        }

        /// <summary>
        /// Builds one node for a row and queues it in mTreeNodes. For example, NAME "Chest" with an
        /// owner key equal to the current user gives "Chest (added by me)", with the text passed
        /// through translation. A row with no owner gets no suffix. The node Name holds the key as
        /// a string, and the menu handlers parse it back with decimal.Parse.
        /// </summary>
        protected void AddStandardAnswerToTree(AUTO_TEXTRow aRow)
        {
            string text;
            TreeNode item;
            if (aRow.IsOWNER_PERSON_KEYNull())
            {
                text = "";
            }
            else
            {
                // Inside this branch the owner key is not null, so ownerKey is always the row's
                // owner key.
                decimal ownerKey = !aRow.IsOWNER_PERSON_KEYNull() ? aRow.OWNER_PERSON_KEY : decimal.MinValue;
                if (ownerKey == UserContext.getInstance().userPersonKey)
                {
                    text = $" ({GUIIntercept.ApplyTranslation("added by me")})";
                }
                else
                {
                    text = $" ({GUIIntercept.ApplyTranslation("added by a user")})";
                }
            }
            item = new TreeNode(aRow.NAME + text);
            item.Name = aRow.AUTO_TEXT_KEY.ToString();
            item.Tag = base.mNodeTypeStandardAnswer;
            mTreeNodes.Add(item);
        }

        protected override void CompleteLoadTree()
        {
            // Once the tree is loaded, completes the voice command set for the "NORMALS" category.
            ReportingDirector.getInstance().CompleteVoiceCommandsSetCategories("NORMALS");
        }

        protected override void deleteToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Logger.Log(101912m);
            // The selected node's Name carries the AUTO_TEXT key that AddStandardAnswerToTree
            // stored.
            AUTO_TEXTRow standardAnswer = mDSStandardReportAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(decimal.Parse(treeView.SelectedNode.Name));
            // With more than one person linked, the user must confirm, and then every person link
            // is removed. Otherwise only the current person's link is removed; for example, a
            // single link for person 5 is removed when mPersonKey is 5.
            if (standardAnswer.GetAUTO_TEXT_X_PERSONRows().Length > 1)
            {
                DialogResult result = MessageBox.Show("Other users are assigned. Would you still like to delete?", "Editing", MessageBoxButtons.YesNo);
                if (result == DialogResult.No)
                {
                    return;
                }
                foreach (AUTO_TEXT_X_PERSONRow sa in standardAnswer.GetAUTO_TEXT_X_PERSONRows())
                {
                    sa.Delete();
                }
            }
            else
            {
                foreach (AUTO_TEXT_X_PERSONRow sa in standardAnswer.GetAUTO_TEXT_X_PERSONRows())
                {
                    if (sa.RADIOLOGIST_PERSON_KEY == mPersonKey)
                    {
                        sa.Delete();
                    }
                }
            }

            // SPS links are removed before the parent row is marked deleted.
            foreach (AUTO_TEXT_X_SPSRow s in standardAnswer.GetAUTO_TEXT_X_SPSRows())
                s.Delete();

            // Updates the voice command while the row's values can still be read; a DataRow marked
            // deleted throws when its current values are read.
            ReportingDirector.getInstance().UpdateVoiceCommand(standardAnswer, true, true, "NORMALS");
            standardAnswer.Delete();
            // Saves all pending deletions in the lookup data set, then rebuilds the tree from the
            // saved data.
            RISDataStore.getInstance().updateLookupTable(mDSStandardReportAll);
            Repopulate();
        }

        /// <summary>
        /// Disposes the designer container, if one was created, before the base cleanup.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Logger.Log(101899m);
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            base.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(7f, 15f);
            this.AutoScaleMode = AutoScaleMode.None;
            this.Font = new Font("Arial", 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.Name = "SA";
            base.Size = new Size(175, 173);
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Refuses to insert, with a message, when no reporting system is loaded or the document is
        /// read-only. Otherwise it hands the node name to InsertNormal.
        /// </summary>
        public override void Insert(string aNodeName, bool aByClick, bool aNA)
        {
            if (ReportingDirector.getInstance().ReportingSystem == null)
            {
                MessageBox.Show("Cannot insert Normal. No reporting systems are loaded.");
            }
            else if (ReportingDirector.getInstance().ReportingSystem.ReadOnly)
            {
                MessageBox.Show("Cannot insert Normal. Document is locked");
            }
            else
            {
                ReportingDirector.getInstance().InsertNormal(aNodeName);
            }
        }

        protected override void LoadDataSets()
        {
            // Shared lookup data set that every method in this class reads and changes.
            mDSStandardReportAll = (AutoText)RISDataStore.getInstance().getLookupTable("AUTOTEXT");
            // DataTable.Select filter such as "RADIOLOGIST_PERSON_KEY = 42"; the column in the
            // string yields its name.
            this.CurrentPersonSARows = (AUTO_TEXT_X_PERSONRow[])mDSStandardReportAll.AUTO_TEXT_X_PERSON.Select($"{mDSStandardReportAll.AUTO_TEXT_X_PERSON.RADIOLOGIST_PERSON_KEYColumn} = {mPersonKey}");
            this.SARows = (AUTO_TEXTRow[])mDSStandardReportAll.AUTO_TEXT.Select($"{mDSStandardReportAll.AUTO_TEXT.AUTO_TEXT_TYPE_KEYColumn} = {GUIConfiguration.getInstance().DocumentContentStandardAnswer}");
        }

        /// <summary>
        /// Shows organisation-wide answers: those with neither person links nor SPS links.
        /// </summary>
        protected override void LoadOrg()
        {
            Logger.Log(101918m);
            foreach (AUTO_TEXTRow sa in this.SARows)
            {
                if ((sa.GetAUTO_TEXT_X_PERSONRows().Length == 0) && (sa.GetAUTO_TEXT_X_SPSRows().Length == 0))
                {
                    ReportingDirector.getInstance().UpdateVoiceCommand(sa, false);
                    this.AddStandardAnswerToTree(sa);
                }
            }
        }

        protected override void LoadOrgAll()
        {
        }

        /// <summary>
        /// Shows answers with no person link that are tied to at least one of the current study
        /// codes. With an empty code list, nothing is added.
        /// </summary>
        protected override void LoadOrgProcedure()
        {
            Logger.Log(101920m);
            if (mStudyCodeKeys.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                string codes = string.Empty;
                foreach (AUTO_TEXTRow sa in this.SARows)
                {
                    if (sa.GetAUTO_TEXT_X_PERSONRows().Length == 0)
                    {
                        codes = string.Join(", ", mStudyCodeKeys.ToArray().Select(p => p.ToString()).ToArray());
                        // Builds a filter such as "AUTO_TEXT_KEY = 7 and SPS_CODE_KEY in (3, 11)"
                        // for the codes 3 and 11.
                        builder.Append(mDSStandardReportAll.AUTO_TEXT_X_SPS.AUTO_TEXT_KEYColumn.ColumnName);
                        builder.Append(" = ");
                        builder.Append(sa.AUTO_TEXT_KEY);
                        builder.Append(" and ");
                        builder.Append(mDSStandardReportAll.AUTO_TEXT_X_SPS.SPS_CODE_KEYColumn.ColumnName);
                        builder.Append(" in (");
                        builder.Append(codes);
                        builder.Append(")");
                        if (mDSStandardReportAll.AUTO_TEXT_X_SPS.Select(builder.ToString()).Length > 0)
                        {
                            ReportingDirector.getInstance().UpdateVoiceCommand(sa, false);
                            this.AddStandardAnswerToTree(sa);
                        }
                    }
                    // Clears the builder so the next row's filter does not get appended to this
                    // one.
                    if (builder.Length > 0)
                    {
                        builder.Remove(0, builder.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the current person's linked answers of the standard-answer type that have no SPS
        /// links.
        /// </summary>
        protected override void LoadPersonal()
        {
            Logger.Log(101921m);
            foreach (AUTO_TEXT_X_PERSONRow sap in this.CurrentPersonSARows)
            {
                AUTO_TEXTRow saRow = mDSStandardReportAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(sap.AUTO_TEXT_KEY);
                if ((saRow.AUTO_TEXT_TYPE_KEY == GUIConfiguration.getInstance().DocumentContentStandardAnswer) && (saRow.GetAUTO_TEXT_X_SPSRows().Length == 0))
                {
                    ReportingDirector.getInstance().UpdateVoiceCommand(saRow, false);
                    this.AddStandardAnswerToTree(saRow);
                }
            }
        }

        protected override void LoadPersonalAll()
        {
        }

        /// <summary>
        /// Shows the current person's linked standard answers that are tied to at least one current
        /// study code, using the same filter shape as LoadOrgProcedure. Nothing is added when there
        /// are no codes.
        /// </summary>
        protected override void LoadPersonalProcedure()
        {
            Logger.Log(101924m);
            if (mStudyCodeKeys.Count > 0)
            {
                StringBuilder builder = new StringBuilder();
                string codes = string.Empty;
                foreach (AUTO_TEXT_X_PERSONRow sap in this.CurrentPersonSARows)
                {
                    AUTO_TEXTRow saRow = mDSStandardReportAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(sap.AUTO_TEXT_KEY);
                    if (saRow.AUTO_TEXT_TYPE_KEY == GUIConfiguration.getInstance().DocumentContentStandardAnswer)
                    {
                        codes = string.Join(", ", mStudyCodeKeys.ToArray().Select(p => p.ToString()).ToArray());
                        builder.Append(mDSStandardReportAll.AUTO_TEXT_X_SPS.AUTO_TEXT_KEYColumn.ColumnName);
                        builder.Append(" = ");
                        builder.Append(sap.AUTO_TEXT_KEY);
                        builder.Append(" and ");
                        builder.Append(mDSStandardReportAll.AUTO_TEXT_X_SPS.SPS_CODE_KEYColumn.ColumnName);
                        builder.Append(" in (");
                        builder.Append(codes);
                        builder.Append(")");
                        if (mDSStandardReportAll.AUTO_TEXT_X_SPS.Select(builder.ToString()).Length > 0)
                        {
                            ReportingDirector.getInstance().UpdateVoiceCommand(saRow, false);
                            this.AddStandardAnswerToTree(saRow);
                        }
                    }
                    // Resets the filter text for the next link row.
                    if (builder.Length > 0)
                    {
                        builder.Remove(0, builder.Length);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the properties form on a fresh AUTO_TEXT row. After the form closes, the document
        /// is redrawn and the tree is rebuilt.
        /// </summary>
        protected override void newToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Logger.Log(101928m);
            using (PropertiesForm pf = new PropertiesForm(mDSStandardReportAll.AUTO_TEXT.NewAUTO_TEXTRow(), false, true))
            {
                pf.ShowDialog();
            }

            if (ReportingDirector.getInstance().ReportingSystem != null)
            {
                ReportingDirector.getInstance().ReportingSystem.ReDraw();
            }
            this.Repopulate();
        }

        /// <summary>
        /// Stops early unless the report helper is shown and the user has the required permission;
        /// the finally block still logs the elapsed time on that path.
        /// </summary>
        public override void Populate(List<decimal> aStudyCodeKeys)
        {
            Logger.Log(101929m);
            PerformanceLogger.Log("CD - PerformanceLog", $"Thread ID: {Thread.CurrentThread.ManagedThreadId} SA Populate started");
            Stopwatch sw = new Stopwatch();
            sw.Start();
            try
            {
                if (!UserPreferenceContainer.getInstance().ShowReportHelper || AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.OpenForm") != AuthLevelEnum.Permit)
                {
                    return;
                }
                if (UserPreferenceContainer.getInstance().ShowSA && (AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.Reporting.StandardAnswers.OpenForm") == AuthLevelEnum.Permit))
                {
                    // Records the new person and study codes before deciding whether to rebuild,
                    // so the next call compares against this call's values.
                    bool personChanged = mPersonKey != ReportingDirector.getInstance().PersonKey;
                    mPersonKey = ReportingDirector.getInstance().PersonKey;
                    // codesChanged is true when ListHelper.ScrambledEquals reports that the stored
                    // list and the new list differ.
                    bool codesChanged = !ListHelper.ScrambledEquals<decimal>(mStudyCodeKeys, aStudyCodeKeys);
                    mStudyCodeKeys = aStudyCodeKeys;
                    // The same list reference is stored here and in ReportingHelper.
                    ReportingHelper.getInstance().StudyCodeKeys = aStudyCodeKeys;
                    // Skips the rebuild when neither the person nor the codes have changed, which
                    // keeps repeated calls cheap.
                    if (personChanged || codesChanged)
                    {
                        PerformanceLogger.Log("CD - PerformanceLog", $"Thread ID: {Thread.CurrentThread.ManagedThreadId} SA BuildTreeNodes started");
                        Stopwatch sw2 = new Stopwatch();
                        sw2.Start();
                        BuildTreeNodes();

                        PerformanceLogger.Log("CD - PerformanceLog", $"Thread ID: {Thread.CurrentThread.ManagedThreadId} SA BuildTreeNodes finished and took: {sw2.ElapsedMilliseconds}");
                        sw2.Stop(); sw2 = null;
                    }
                }
            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog", $"Thread ID: {Thread.CurrentThread.ManagedThreadId} SA Refresh finished and took: {sw.ElapsedMilliseconds}");
                sw.Stop(); sw = null;
            }
        }

        /// <summary>
        /// Opens the selected answer with the first flag set to true. Unlike edit, it only redraws
        /// the document and does not call Repopulate.
        /// </summary>
        protected override void previewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Logger.Log(102949m);
            using (PropertiesForm pf = new PropertiesForm(mDSStandardReportAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(decimal.Parse(treeView.SelectedNode.Name)), true, true))
            {
                pf.ShowDialog();
            }

            if (ReportingDirector.getInstance().ReportingSystem != null)
            {
                ReportingDirector.getInstance().ReportingSystem.ReDraw();
            }
        }

        /// <summary>
        /// Creates the search form on first use and reuses it after that, refreshing it with the
        /// current study codes each time it opens.
        /// </summary>
        protected override void searchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (mSASearchForm == null)
            {
                mSASearchForm = new SearchForm();
                mSASearchForm.Type = "SA";
            }
            mSASearchForm.Populate(mStudyCodeKeys);
            mSASearchForm.ShowDialog();
        }

        /// <summary>
        /// Opens the selected answer with the first flag set to false. It then redraws the
        /// document, if one is loaded, and rebuilds the tree.
        /// </summary>
        protected override void editToolStripMenuItem_Click(object sender, EventArgs e)
        {
            Logger.Log(101915m);
            using (PropertiesForm pf = new PropertiesForm(mDSStandardReportAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(decimal.Parse(treeView.SelectedNode.Name)), false, true))
            {
                pf.ShowDialog();
            }
            if (ReportingDirector.getInstance().ReportingSystem != null)
            {
                ReportingDirector.getInstance().ReportingSystem.ReDraw();
            }
            this.Repopulate();
        }

        /// <summary>
        /// Returns the designer container, which may be null.
        /// </summary>
        public IContainer Components =>
            this.components;
    }
}
