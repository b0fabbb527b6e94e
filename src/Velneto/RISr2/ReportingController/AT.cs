/*
 * Shows the current radiologist's auto texts as a tree and inserts a chosen one into the open
 * report through the reporting director. Populate rebuilds the nodes only when the person or the
 * study code keys change. LoadDataSets reads the auto text lookup table and pre-filters person
 * links and document-content rows, which the four Load methods sort into personal or organisation
 * entries, each split by whether they are tied to the current study codes. Every node's Name holds
 * the auto text key, which Insert, InsertAutoTextByName and the menu handlers parse back to find
 * the row. Edit, new and delete repopulate the tree afterwards.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using log4net;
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
using Velneto.RISr2.r2Common.Reporting;
using Velneto.RISr2.r2Common.Utils;
using r2ReportingController;
using r2ReportingController.Controls;

namespace Velneto.RISr2.ReportingController
{
    public class AT : TreeBase, global::Velneto.RISr2.r2Common.Controls.IComponents
    {
        /// <summary>
        /// Has the same signature as Insert, so a call from another thread can be re-run on the
        /// control's UI thread through Invoke.
        /// </summary>
        public delegate void InsertAutoTextDelegate(string aFileName, bool aByClick, bool aOverrideUserInputRule);

        /// <summary>
        /// Person links whose radiologist key equalled mPersonKey when LoadDataSets last ran; the
        /// personal Load methods read only these rows.
        /// </summary>
        protected AUTO_TEXT_X_PERSONRow[] CurrentPersonATRows;
        /// <summary>
        /// Auto text rows whose type key equals the configured document-content auto text type, as
        /// selected by LoadDataSets; the organisation Load methods read only these rows.
        /// </summary>
        protected AUTO_TEXTRow[] ATRows;
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Runs the control's own designer setup before the base one, then installs NodeSorter on
        /// the tree and sets the edit mode to AutoText; the two log calls bracket construction with
        /// time-of-day stamps.
        /// </summary>
        public AT()
        {
            Logger.Log(101832m,
                "Loading Started:" + System.DateTime.Now.TimeOfDay);
            InitializeComponent();
            base.InitializeComponent();
            treeView.TreeViewNodeSorter = new NodeSorter(); 
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;
            mEditMode = EditMode.AutoText;

            Logger.Log(101832m,
                          "Loading Finished:" + System.DateTime.Now.TimeOfDay);
        }
        #region Base Abstract Methods

        /// <summary>
        /// Returns without touching any state unless the user shows both the reporting helper and
        /// the auto text pane and holds Permit on both related authorizations. The finally block
        /// logs the elapsed time on every path, including that early return.
        /// </summary>
        public override void Populate(System.Collections.Generic.List<decimal> aStudyCodeKeys)
        {            
            Logger.Log(101854m);
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId + " AT Populate started");
            System.Diagnostics.Stopwatch stopwatch = new System.Diagnostics.Stopwatch();
            stopwatch.Start();
            try
            {
                if (!(UserPreferenceContainer.getInstance().ShowReportHelper
                        && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.OpenForm") == AuthLevelEnum.Permit
                        && UserPreferenceContainer.getInstance().ShowAT
                        && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.Reporting.AutoText.OpenForm") == AuthLevelEnum.Permit))
                    return;

                // Both change flags are computed against the stored values before those are
                // overwritten. If neither the person nor the study code list differs, the existing
                // tree is kept, so a second call with the same person and keys leaves the tree as
                // the first call built it. ReportingHelper receives the new keys either way.
                bool personChanged = (mPersonKey != ReportingDirector.getInstance().PersonKey);
                mPersonKey = ReportingDirector.getInstance().PersonKey;
                bool studyCodesChanged = !ListHelper.ScrambledEquals(mStudyCodeKeys, aStudyCodeKeys);
                mStudyCodeKeys = aStudyCodeKeys;
                ReportingHelper.getInstance().StudyCodeKeys = aStudyCodeKeys;
                if (personChanged || studyCodesChanged)
                {
                    PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId + " AT BuildTreeNodes started");
                    System.Diagnostics.Stopwatch treeNodeStopwatch = new System.Diagnostics.Stopwatch();
                    treeNodeStopwatch.Start();
                    BuildTreeNodes();
                    PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId + " AT BuildTreeNodes finished and took: " + treeNodeStopwatch.ElapsedMilliseconds);
                    treeNodeStopwatch.Stop();
                    treeNodeStopwatch = null;
                }
            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId + " AT Refresh finished and took: " + stopwatch.ElapsedMilliseconds);
                stopwatch.Stop();
                stopwatch = null;
            }
        }

        /// <summary>
        /// Reloads the shared auto text table from the data store and narrows it with
        /// DataTable.Select filters of the form "&lt;column&gt; = &lt;value&gt;"; for person key 12
        /// the first filter reads "&lt;radiologist column&gt; = 12". The value mPersonKey holds
        /// when this runs decides which personal links are used, so it must be set beforehand.
        /// </summary>
        protected override void LoadDataSets()
        {
            int interval = Environment.TickCount;
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId + " AT LoadDataSets started ");
            mDSAutoTextAll = (AutoText)RISDataStore.getInstance().getLookupTable("AUTOTEXT");
            CurrentPersonATRows = (AUTO_TEXT_X_PERSONRow[])mDSAutoTextAll.AUTO_TEXT_X_PERSON.Select(string.Format("{0} = {1}",
                mDSAutoTextAll.AUTO_TEXT_X_PERSON.RADIOLOGIST_PERSON_KEYColumn.ColumnName,
                mPersonKey));

            ATRows = (AUTO_TEXTRow[])mDSAutoTextAll.AUTO_TEXT.Select(string.Format("{0} = {1}",
                mDSAutoTextAll.AUTO_TEXT.AUTO_TEXT_TYPE_KEYColumn.ColumnName,
                GUIConfiguration.getInstance().DocumentContentAutotext));

            int intervalEnd = Environment.TickCount;
            PerformanceLogger.Log("CD - PerformanceLog", string.Format("Thread ID: {0} AT LoadDataSets finished and took: {1}", System.Threading.Thread.CurrentThread.ManagedThreadId, (intervalEnd - interval)));
        }

        /// <summary>
        /// Finds the first auto text row whose NAME equals aName exactly and inserts it by key.
        /// Later rows with the same name are ignored, and an unknown name does nothing. It scans
        /// the whole table rather than ATRows, so rows of any type can match.
        /// </summary>
        public void InsertAutoTextByName(string aName, bool aByClick, bool aOverrideUserInputRule)
        {
            foreach (AUTO_TEXTRow row in mDSAutoTextAll.AUTO_TEXT)
            {
                if(row.NAME == aName)
                {
                    Insert(row.AUTO_TEXT_KEY.ToString(), aByClick, aOverrideUserInputRule);
                    break;
                }
            }
        }

        /// <summary>
        /// The reporting system and read-only checks run on the calling thread before marshalling,
        /// and the invoked call repeats them on the UI thread. aNodeName is a tree node Name, that
        /// is, an auto text key as text; an empty name inserts an empty string.
        /// </summary>
        public override void Insert(string aNodeName, bool aByClick, bool aOverrideUserInputRule)
        {
            if (ReportingDirector.getInstance().ReportingSystem == null)
                return;

            if (ReportingDirector.getInstance().ReportingSystem.ReadOnly)
            {
                MessageBox.Show("Cannot insert autotext. Document is locked");
                return;
            }

            Logger.Log(101845m,
                "aNodeName:" + aNodeName);

            if (this.InvokeRequired)
            {
                Invoke(new InsertAutoTextDelegate(Insert), new object[] { aNodeName, aByClick, aOverrideUserInputRule });
            }
            else
            {
                string filename = "";
                if (aNodeName != "")
                {
                    // aNodeName must be a decimal key string, as written by
                    // AddAutoTextToNodesCollection, since decimal.Parse throws on anything else.
                    AUTO_TEXTRow row = mDSAutoTextAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(decimal.Parse(aNodeName));

                    // The full auto text, with its document bytes and map, is fetched from the
                    // data store for this single key, and the first element of the returned array
                    // is used.
                    var autoText = RISDataStore.getInstance().getAutoTextByAutoTextKeys(new decimal[] { row.AUTO_TEXT_KEY })[0];

                    // A stored document takes precedence over plain text. It is written to the
                    // auto text folder as AT<key>.doc (for example AT42.doc), with its map beside
                    // it as AT42.xml, and the director receives the file path. Only when no
                    // document exists is the row's TEXT column used; a row with neither inserts
                    // nothing.
                    if (autoText.Doc != null)
                    {
                        filename = (ReportingSettings.ReportingAutoTextPath + ("AT" + aNodeName + ".doc"));
                        System.IO.File.WriteAllBytes(filename, autoText.Doc);
                        System.IO.File.WriteAllText(System.IO.Path.ChangeExtension(filename, ".xml"), autoText.Map);
                        ReportingDirector.getInstance().InsertAutoText(filename, aByClick, aOverrideUserInputRule, false);
                        // Subscribes to the director's completion event after starting the
                        // insertion; the handler below removes this subscription when the event
                        // fires.
                        EventHelper.RegisterEvent(typeof(ReportingDirector), "InsertAutoTextCompleteEvent", new global::Velneto.RISr2.r2Common.Event_Handlers.EventHandlers.VoidEventHandler(ReportingDirector_DoInsertAutoTextCompletedEvent));
                    }
                    else if (!row.IsTEXTNull())
                    {
                        ReportingDirector.getInstance().InsertAutoText(row.TEXT, aByClick, aOverrideUserInputRule, false);
                    }
                }
                else
                {
                    ReportingDirector.getInstance().InsertAutoText("", aByClick, aOverrideUserInputRule, false);
                }
            }
        }

        /// <summary>
        /// Unsubscribes itself when the completion event fires, undoing the registration made in
        /// Insert.
        /// </summary>
        private void ReportingDirector_DoInsertAutoTextCompletedEvent()
        {
            EventHelper.UnRegisterEvent(typeof(ReportingDirector), "InsertAutoTextCompleteEvent", new global::Velneto.RISr2.r2Common.Event_Handlers.EventHandlers.VoidEventHandler(ReportingDirector_DoInsertAutoTextCompletedEvent));
        }

        /// <summary>
        /// Opens the properties dialog for the selected auto text, whose node Name is parsed back
        /// to its key. After the dialog closes, the report is redrawn if one is open and the tree
        /// is rebuilt to show any changes.
        /// </summary>
        protected override void editToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            AUTO_TEXTRow row;
            Logger.Log(101844m);
            row = mDSAutoTextAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(decimal.Parse(treeView.SelectedNode.Name));
            PropertiesForm properties = new PropertiesForm(row, false);
            properties.ShowDialog();
            properties.Dispose();
            properties = null;
            if (ReportingDirector.getInstance().ReportingSystem != null)
                ReportingDirector.getInstance().ReportingSystem.ReDraw();
            Repopulate();
        }

        /// <summary>
        /// Hands the dialog a new, unsaved row from the auto text table; the redraw and Repopulate
        /// then pick up whatever the dialog stored.
        /// </summary>
        protected override void newToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            PropertiesForm properties = new PropertiesForm(mDSAutoTextAll.AUTO_TEXT.NewAUTO_TEXTRow(), false);
            properties.ShowDialog();
            properties.Dispose();
            properties = null;
            if (ReportingDirector.getInstance().ReportingSystem != null)
                ReportingDirector.getInstance().ReportingSystem.ReDraw();
            Repopulate();
        }

        /// <summary>
        /// Deletes the selected auto text together with its links, then saves the table to the data
        /// store and rebuilds the tree.
        /// </summary>
        protected override void deleteToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Logger.Log(101842m);
            AUTO_TEXTRow row = mDSAutoTextAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(decimal.Parse(treeView.SelectedNode.Name));

            // With more than one person linked, the user must confirm, and then every person link
            // is removed; answering No leaves everything unchanged. With one or no link, only
            // links belonging to the current radiologist are removed.
            if (row.GetAUTO_TEXT_X_PERSONRows().Length > 1)
            {
                DialogResult dr = MessageBox.Show("Other users are assigned. Would you like to remove all referneces to this autotext?", "Editing",
                                                System.Windows.Forms.MessageBoxButtons.YesNo);
                if (dr == System.Windows.Forms.DialogResult.No)
                    return;

                AUTO_TEXT_X_PERSONRow[] atpersonRows = row.GetAUTO_TEXT_X_PERSONRows();
                for (int i = 0; i < atpersonRows.Length; i++)
                {
                    (atpersonRows[i]).Delete();
                }
            }
            else
            {
                AUTO_TEXT_X_PERSONRow[] personrows = row.GetAUTO_TEXT_X_PERSONRows();
                for (int i = 0; i < personrows.Length; i++)
                {
                    if (personrows[i].RADIOLOGIST_PERSON_KEY == mPersonKey)
                        (personrows[i]).Delete();
                }
            }

            // Child link rows are marked deleted before their parent row. UpdateVoiceCommand runs
            // before row.Delete because a deleted DataRow's current values can no longer be read.
            AUTO_TEXT_X_SPSRow[] spsrows = row.GetAUTO_TEXT_X_SPSRows();
            for (int i = 0; i < spsrows.Length; i++)
            {
                (spsrows[i]).Delete();
            }
            ReportingDirector.getInstance().UpdateVoiceCommand(row, true, true, "AUTOTEXT");
            row.Delete();
            // Pushes the pending changes of the shared dataset to the data store in one call,
            // covering both link tables and the auto text row.
            RISDataStore.getInstance().updateLookupTable(mDSAutoTextAll);
            Repopulate();
        }

        /// <summary>
        /// Shows the properties dialog with its flag set to true. An OK result inserts the selected
        /// auto text as if it were clicked, without overriding the user input rule.
        /// </summary>
        protected override void previewToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Logger.Log(102950m);
            AUTO_TEXTRow row = mDSAutoTextAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(decimal.Parse(treeView.SelectedNode.Name));
            PropertiesForm properties = new PropertiesForm(row, true);
            DialogResult dr = properties.ShowDialog();
            if (dr == DialogResult.OK)
            {
                Insert(treeView.SelectedNode.Name, true, false);
            }
            properties.Dispose();
            properties = null;
            if (ReportingDirector.getInstance().ReportingSystem != null)
                ReportingDirector.getInstance().ReportingSystem.ReDraw();
        }

        /// <summary>
        /// The search form is created once and reused; it is repopulated with the current study
        /// codes before each modal show.
        /// </summary>
        protected override void searchToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (mATSearchForm == null)
            {
                mATSearchForm = new SearchForm();
                mATSearchForm.Type = "AT";
            }
            mATSearchForm.Populate(mStudyCodeKeys);
            mATSearchForm.ShowDialog();
        }
        #endregion

        #region Loading Procs - Graph State
        /// <summary>
        /// Adds personal auto texts that are tied to at least one current study code. For each
        /// person link of document-content type it builds a filter such as "&lt;key column&gt; = 42
        /// and &lt;code column&gt; in (5, 7)" for study codes 5 and 7. A non-empty match on the
        /// study code link table updates the row's voice command and adds its node.
        /// </summary>
        protected override void LoadPersonalProcedure()
        {
            int interval = Environment.TickCount;
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId + " AT LoadPersonalProcedure started ");
            Logger.Log(101852m);
            // With no study codes the in-list would be empty, so nothing is added.
            if (mStudyCodeKeys.Count > 0)
            {
                System.Text.StringBuilder filter = new System.Text.StringBuilder();
                string codes = string.Empty;

                foreach (AUTO_TEXT_X_PERSONRow atpRow in CurrentPersonATRows)
                {
                    AUTO_TEXTRow row = mDSAutoTextAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(atpRow.AUTO_TEXT_KEY);
                    //Filter based on Document category
                    if (row.AUTO_TEXT_TYPE_KEY ==
                        GUIConfiguration.getInstance().DocumentContentAutotext)
                    {
                        codes = string.Join(", ", mStudyCodeKeys.ToArray().Select(p => p.ToString()).ToArray());
                        filter.Append(mDSAutoTextAll.AUTO_TEXT_X_SPS.AUTO_TEXT_KEYColumn.ColumnName);
                        filter.Append(" = ");
                        filter.Append(atpRow.AUTO_TEXT_KEY);
                        filter.Append(" and ");
                        filter.Append(mDSAutoTextAll.AUTO_TEXT_X_SPS.SPS_CODE_KEYColumn.ColumnName);
                        filter.Append(" in (");
                        filter.Append(codes);
                        filter.Append(")");
                        if (mDSAutoTextAll.AUTO_TEXT_X_SPS.Select(filter.ToString()).Length > 0)
                        {
                            ReportingDirector.getInstance().UpdateVoiceCommand(row, false);
                            AddAutoTextToNodesCollection(row);
                        }
                    }
                    // Clearing the builder at the end of each pass keeps the next row's filter
                    // from being appended to this one.
                    if (filter.Length > 0)
                    {
                        filter.Remove(0, filter.Length);
                    }
                }
            }
            int intervalEnd = Environment.TickCount;
            PerformanceLogger.Log("CD - PerformanceLog", string.Format("Thread ID: {0} AT LoadPersonalProcedure finished and took: {1}", System.Threading.Thread.CurrentThread.ManagedThreadId, (intervalEnd - interval)));
        }

        /// <summary>
        /// Adds personal auto texts of document-content type that have no study code links at all,
        /// so they appear whatever the current study codes are.
        /// </summary>
        protected override void LoadPersonal()
        {
            int interval = Environment.TickCount;
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId + " AT LoadPersonal started ");
            Logger.Log(101850m);
            foreach (AUTO_TEXT_X_PERSONRow atpRow in CurrentPersonATRows)
            {
                AUTO_TEXTRow row = mDSAutoTextAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(atpRow.AUTO_TEXT_KEY);
                if (row.AUTO_TEXT_TYPE_KEY ==
                    GUIConfiguration.getInstance().DocumentContentAutotext)
                {
                    if (row.GetAUTO_TEXT_X_SPSRows().Length == 0)
                    {
                        ReportingDirector.getInstance().UpdateVoiceCommand(row, false);
                        AddAutoTextToNodesCollection(row);
                    }
                }
            }
            int intervalEnd = Environment.TickCount;
            PerformanceLogger.Log("CD - PerformanceLog", string.Format("Thread ID: {0} AT LoadPersonal finished and took: {1}", System.Threading.Thread.CurrentThread.ManagedThreadId, (intervalEnd - interval)));
        }

        /// <summary>
        /// Adds no nodes for this category.
        /// </summary>
        protected override void LoadPersonalAll()
        {
        }

        /// <summary>
        /// Uses the same study code filter as LoadPersonalProcedure, but over ATRows with no person
        /// link at all, so only organisation-wide auto texts tied to a current study code are
        /// added.
        /// </summary>
        protected override void LoadOrgProcedure()
        {
            int interval = Environment.TickCount;
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId + " AT LoadOrgProcedure started ");
            Logger.Log(101849m);
            if (mStudyCodeKeys.Count > 0)
            {
                System.Text.StringBuilder filter = new System.Text.StringBuilder();
                string codes = string.Empty;

                foreach (AUTO_TEXTRow row in ATRows)
                {
                    if (row.GetAUTO_TEXT_X_PERSONRows().Length == 0)
                    {
                        codes = string.Join(", ", mStudyCodeKeys.ToArray().Select(p => p.ToString()).ToArray());
                        filter.Append(mDSAutoTextAll.AUTO_TEXT_X_SPS.AUTO_TEXT_KEYColumn.ColumnName);
                        filter.Append(" = ");
                        filter.Append(row.AUTO_TEXT_KEY);
                        filter.Append(" and ");
                        filter.Append(mDSAutoTextAll.AUTO_TEXT_X_SPS.SPS_CODE_KEYColumn.ColumnName);
                        filter.Append(" in (");
                        filter.Append(codes);
                        filter.Append(")");
                        if (mDSAutoTextAll.AUTO_TEXT_X_SPS.Select(filter.ToString()).Length > 0)
                        {
                            ReportingDirector.getInstance().UpdateVoiceCommand(row, false);
                            AddAutoTextToNodesCollection(row);
                        }
                    }
                    if (filter.Length > 0)
                    {
                        filter.Remove(0, filter.Length);
                    }
                }
            }
            int intervalEnd = Environment.TickCount;
            PerformanceLogger.Log("CD - PerformanceLog", string.Format("Thread ID: {0} AT LoadOrgProcedure finished and took: {1}", System.Threading.Thread.CurrentThread.ManagedThreadId, (intervalEnd - interval)));
        }

        /// <summary>
        /// Adds organisation-wide auto texts, meaning rows in ATRows without person links, that
        /// also have no study code links.
        /// </summary>
        protected override void LoadOrg()
        {
            int interval = Environment.TickCount;
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + System.Threading.Thread.CurrentThread.ManagedThreadId + " AT LoadOrg started ");
            Logger.Log(101847m);
            foreach (AUTO_TEXTRow row in ATRows)
            {
                if (row.GetAUTO_TEXT_X_PERSONRows().Length == 0)
                {
                    if (row.GetAUTO_TEXT_X_SPSRows().Length == 0)
                    {
                        ReportingDirector.getInstance().UpdateVoiceCommand(row, false);
                        AddAutoTextToNodesCollection(row);
                    }
                }
            }
            int intervalEnd = Environment.TickCount;
            PerformanceLogger.Log("CD - PerformanceLog", string.Format("Thread ID: {0} AT LoadOrg finished and took: {1}", System.Threading.Thread.CurrentThread.ManagedThreadId, (intervalEnd - interval)));
        }

        protected override void LoadOrgAll()
        {
        }
        #endregion

        #region Internal Procs
        /// <summary>
        /// Builds the node label from the name plus an owner suffix. No owner gives the bare name;
        /// the logged-in user as owner gives, for example, "Normal chest (added by me)"; any other
        /// owner gives "(added by a user)". Both suffixes are translated. The node Name stores the
        /// key as text for later decimal.Parse, and the Tag marks it as an auto text node.
        /// </summary>
        protected void AddAutoTextToNodesCollection(AUTO_TEXTRow aRow)
        {
            string type;
            if (aRow.IsOWNER_PERSON_KEYNull())
                type = "";
            else
            {
                decimal personkey = !aRow.IsOWNER_PERSON_KEYNull() ? aRow.OWNER_PERSON_KEY : -1;
                if (personkey == UserContext.getInstance().userPersonKey)
                {
                    type = string.Format(" ({0})", GUIIntercept.ApplyTranslation("added by me"));
                }
                else
                {
                    type = string.Format(" ({0})", GUIIntercept.ApplyTranslation("added by a user"));
                }
            }
            TreeNode node = new TreeNode(aRow.NAME + type);
            node.Name = aRow.AUTO_TEXT_KEY.ToString();
            node.Tag = mNodeTypeAutoText;
            mTreeNodes.Add(node);
        }

        /// <summary>
        /// Passes the AUTOTEXT category to the director's voice command completion.
        /// </summary>
        protected override void CompleteLoadTree()
        {
            ReportingDirector.getInstance().CompleteVoiceCommandsSetCategories("AUTOTEXT");
        }
        #endregion
        #region IComponents Members
        public System.ComponentModel.IContainer Components
        {
            get { return this.components; }
        }
        #endregion
        /// <summary>
        /// Disposes the designer container only on the disposing path, then lets the base control
        /// release the rest.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Logger.Log(101830m);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "AT";
            this.ResumeLayout(false);
        }
        #endregion
    }
}
