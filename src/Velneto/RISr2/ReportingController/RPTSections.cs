/*
 * Shows the fields of the active report in a document map viewer and keeps the viewer in step with
 * the reporting director. The constructor subscribes to four director events. Completed auto text
 * insertion, template insertion and active report change each hand the viewer the current
 * reporting system, while closing a report resets the viewer. Refresh does the same hand-over on
 * request, gated by preferences and authorization, and the context menu reloads jump points.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Velneto.RISr2.Lib.util;
using Velneto.RISr2.Logging;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.r2Common.Event_Handlers;
using EventHandlers = Velneto.RISr2.r2Common.Event_Handlers.EventHandlers;
using Velneto.RISr2.r2Common.Login;
using Velneto.RISr2.r2Common.Reporting;
using Velneto.RISr2.r2Common.Utils;
using r2ReportingController.Controls;
using r2Common.Fields;

namespace Velneto.RISr2.ReportingController
{
    public class RPTSections : UserControl, global::Velneto.RISr2.r2Common.Controls.IComponents
    {
        public delegate void EmptyEventHandler();
        private ContextMenuStrip contextMenuStrip1;
        private ToolStripMenuItem refreshToolStripMenuItem;
        #region Class Members
        private List<JumpPointField> mFieldList = new List<JumpPointField>();        
        private DocumentMapViewer documentMapViewer1;

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        #endregion

        #region Constructors
        public RPTSections()
        {
            Logger.Log(101892m,
                "Loading Started:" + System.DateTime.Now.TimeOfDay);

            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

            // Hook up the event for Insert Autotext Complete 
            EventHelper.RegisterEvent(ReportingDirector.getInstance(), "InsertAutoTextCompleteEvent", new EventHandlers.VoidEventHandler(this.HandleLoadReportSectionsEvents));

            // Template completion goes through a separate handler that only forwards to
            // HandleLoadReportSectionsEvents.
            EventHelper.RegisterEvent(ReportingDirector.getInstance(), "InsertTemplateCompletedEvent", new EventHandlers.VoidEventHandler(this.ReportingDirector_InsertTemplateCompletedEvent));

            EventHelper.RegisterEvent(ReportingDirector.getInstance(), "SetActiveReportCompleteEvent", new EventHandlers.VoidEventHandler(this.HandleLoadReportSectionsEvents));
            EventHelper.RegisterEvent(ReportingDirector.getInstance(), "CloseReportCompleteEvent", new EventHandlers.VoidEventHandler(this.ClearReportSections));

            Logger.Log(101892m,
                          "Loading Finished:" + System.DateTime.Now.TimeOfDay);

            // Set after InitializeComponent, which assigns false, so this is the value in effect.
            documentMapViewer1.ShowOnlyEditableFields = true;
            this.BorderStyle = BorderStyle.None;
        }
        #endregion

        #region Event Handlers
        private void ReportingDirector_InsertTemplateCompletedEvent()
        {
            HandleLoadReportSectionsEvents();
        }

        /// <summary>
        /// Declared with new, so it hides Control.Refresh: only calls made through an RPTSections
        /// reference reach this version. It assigns the viewer only if the user shows both the
        /// reporting helper and the sections pane and holds Permit on both authorizations.
        /// </summary>
        public new void Refresh()
        {
            if (!(UserPreferenceContainer.getInstance().ShowReportHelper
                    && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.OpenForm") == AuthLevelEnum.Permit
                    && UserPreferenceContainer.getInstance().ShowSections
                    && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.Reporting.ReportingSelections.OpenForm") == AuthLevelEnum.Permit))
                return;

            documentMapViewer1.Wp = ReportingDirector.getInstance().ReportingSystem;
        }

        private void ClearReportSections()
        {
            documentMapViewer1.Reset();
        }

        /// <summary>
        /// When called off the UI thread, it re-invokes itself through Invoke, so the viewer's
        /// reporting system is only assigned on the control's own thread.
        /// </summary>
        private void HandleLoadReportSectionsEvents()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new EventHandlers.VoidEventHandler(this.HandleLoadReportSectionsEvents));
            }
            else
            {
                documentMapViewer1.Wp = ReportingDirector.getInstance().ReportingSystem;
            }
        }


        /// <summary>
        /// Reloads the viewer's jump points; unlike the event handlers, it does not reassign Wp.
        /// </summary>
        private void refreshToolStripMenuItem_Click(object sender, System.EventArgs e)
        {
            Logger.Log(101895m);
            documentMapViewer1.LoadJumpPoints();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Forwards aConsiderJumpFields unchanged to the viewer's own first-input navigation.
        /// </summary>
        internal void MoveToFirstUserInput(bool aConsiderJumpFields)
        {
            documentMapViewer1.MoveToFirstUserInputField(aConsiderJumpFields);
        }
        #endregion

        #region IComponents Members
        public System.ComponentModel.IContainer Components
        {
            get { return this.components; }
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            Logger.Log(101891m);
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.refreshToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.documentMapViewer1 = new r2ReportingController.Controls.DocumentMapViewer();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.AccessibleName = "UI";
            this.contextMenuStrip1.BackColor = System.Drawing.Color.Transparent;
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.refreshToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
            this.contextMenuStrip1.Size = new System.Drawing.Size(124, 26);
            // 
            // refreshToolStripMenuItem
            // 
            this.refreshToolStripMenuItem.Name = "refreshToolStripMenuItem";
            this.refreshToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
            this.refreshToolStripMenuItem.Text = "Refresh";
            this.refreshToolStripMenuItem.Click += new System.EventHandler(this.refreshToolStripMenuItem_Click);
            // 
            // documentMapViewer1
            // 
            this.documentMapViewer1.AccessibleName = "UI";
            this.documentMapViewer1.ContextMenuStrip = this.contextMenuStrip1;
            this.documentMapViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.documentMapViewer1.Location = new System.Drawing.Point(0, 0);
            this.documentMapViewer1.Name = "documentMapViewer1";
            this.documentMapViewer1.ShowOnlyEditableFields = false;
            this.documentMapViewer1.Size = new System.Drawing.Size(150, 150);
            this.documentMapViewer1.TabIndex = 2;
            this.documentMapViewer1.Wp = null;
            // 
            // RPTSections
            // 
            this.AccessibleName = "UI";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.documentMapViewer1);
            this.Name = "RPTSections";
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Exposes the inner viewer so callers can work with it directly.
        /// </summary>
        public DocumentMapViewer DocumentMapViewer
        {
            get { return documentMapViewer1; }
        }
    }
}
