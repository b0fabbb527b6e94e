/*
 * Hosts a decision tree built by NormalDecisionTreeMngr, and inserts the Tag of the selected node
 * into the open report through ReportingDirector. Populate is gated by user preferences, two
 * authorization checks and Enabled. While the control is hidden, Populate parks the study code
 * keys in ReportingHelper and sets mPendingPopulate, and the VisibleChanged handler replays it.
 * The manager is created lazily by Load or by the first visible Populate, whichever comes first.
 * Its tree is then added to this control and wired to double-click, Enter and the context menu.
 * Dispose unhooks those handlers before disposing the manager.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using Velneto.RISr2.DataWindow.FormDesigner.ContentArea.ReportingTree;
using Velneto.RISr2.Lib;
using Velneto.RISr2.Lib.util;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.r2Common.Login;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.ReportingController;
using r2ReportingController;

namespace r2ReportingController.Controls
{
	/// <summary>
	/// A tree that has nodes draws over label1; an empty tree shows label1's text instead.
	/// </summary>
	public class DecisionTree : UserControl, IComponents
	{
		#region Fields (7)

		private System.Windows.Forms.ToolStripMenuItem insertToolStripMenuItem;
		private System.Windows.Forms.ContextMenuStrip contextMenuGUI;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// Stays null until DecisionTree_Load builds it, so every member that touches
		/// msDecisionTree runs only after that.
		/// </summary>
		private NormalDecisionTreeMngr mDecisionTreeMngr = null;
		/// <summary>
		/// Set when Populate runs while the control is hidden, and cleared by the first Populate
		/// that runs while visible.
		/// </summary>
		private bool mPendingPopulate = false;
		/// <summary>
		/// Holds the caller's list itself, not a copy, so it is later compared against the next
		/// keys passed in.
		/// </summary>
		public List<decimal> mStudyCodeKeys = new List<decimal>();

		#endregion Fields

		#region Constructors (1)

		public DecisionTree()
		{
			this.InitializeComponent();
		}

		#endregion Constructors

		#region Properties (1)

		/// <summary>
		/// Containers need accessible components
		/// </summary>
		public IContainer Components
		{
			get { return components; }
		}

		#endregion Properties

		#region Methods (11)

		// Protected Methods (1) 

		/// <summary>
		/// dispose
		/// </summary>
		/// <param name="disposing">disposing</param>
		protected override void Dispose(bool disposing)
		{
			// The three handlers are only attached when Load creates the manager, so they are only
			// detached in that same case.
			if (this.mDecisionTreeMngr != null)
			{
				this.mDecisionTreeMngr.msDecisionTree.MouseDoubleClick -= new System.Windows.Forms.MouseEventHandler(this.msDecisionTree_MouseDoubleClick);
				this.mDecisionTreeMngr.msDecisionTree.KeyPress -= new System.Windows.Forms.KeyPressEventHandler(this.msDecisionTree_KeyPress);
				this.contextMenuGUI.Opening -= new CancelEventHandler(this.contextMenuGUI_Opening);

				this.mDecisionTreeMngr.Dispose();
				this.mDecisionTreeMngr = null;
			}

			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		// Private Methods (8) 

		private void contextMenuGUI_Opening(object sender, CancelEventArgs e)
		{
			// Insert is only enabled for a selected node that carries a Tag, because the Tag
			// string is what InsertNormal sends to the report.
			this.insertToolStripMenuItem.Enabled = false;

			if ((this.mDecisionTreeMngr.msDecisionTree.SelectedNode != null) && (this.mDecisionTreeMngr.msDecisionTree.SelectedNode.Tag != null))
			{
				this.insertToolStripMenuItem.Enabled = true;
			}
		}

		private void mDecisionTreeMngr_DoubleClick(object sender, EventArgs e)
		{
			InsertNormal();
		}

		/// <summary>
		/// Re populate the tree
		/// </summary>
		public void Populate(List<decimal> aStudyCodeKeys)
		{
            // record the time we start computing this
			PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " DecisionTree Populate started");
			Stopwatch populationDecisionTree = new Stopwatch();
			populationDecisionTree.Start();

            try
            {
                // Each early return still passes through the finally block, so a call that is
                // gated out also logs its elapsed time.
                if (!UserPreferenceContainer.getInstance().ShowReportHelper)
                    return;
                if (AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.OpenForm") != AuthLevelEnum.AuthLevel_PERMISSION)
                    return;
                if (!UserPreferenceContainer.getInstance().ShowDecisionTree)
                    return;
                if (AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.DecisionReporting.OpenForm") != AuthLevelEnum.AuthLevel_PERMISSION)
                    return;
                if (!Enabled)
                    return;

                if (Visible)
                {
                    // Covers a Populate that runs before Load has fired; Load's own null check
                    // then stops it from building a second manager.
                    if (mDecisionTreeMngr == null)
                    {
                        DecisionTree_Load(this, null);
                    }

                    // Nodes are rebuilt only when the new keys differ from the stored ones under
                    // ScrambledEquals. Passing the same keys again keeps the existing nodes but
                    // still refreshes the label.
                    bool studyCodeChanged = !ListHelper.ScrambledEquals(mStudyCodeKeys, aStudyCodeKeys);
                    this.mStudyCodeKeys = aStudyCodeKeys;
                    ReportingHelper.getInstance().StudyCodeKeys = aStudyCodeKeys;
                    if (studyCodeChanged)
                        mDecisionTreeMngr.populateNodes(aStudyCodeKeys);
                    mPendingPopulate = false;

                    // bring the "no data" label to the front if no nodes are present
                    if (mDecisionTreeMngr.msDecisionTree.Nodes.Count == 0)
                    {
                        label1.BringToFront();
                        label1.Visible = true;
                        label1.ForeColor = System.Drawing.Color.Black;
                    }
                    else
                    {
                        label1.SendToBack();
                        label1.Visible = false;
                    }
                }
                else
                {
                    // defer until visible and save studycodeKeys for later...
                    ReportingHelper.getInstance().StudyCodeKeys = aStudyCodeKeys;
                    // ReportingHelper keeps the keys so that DecisionTree_VisibleChanged can hand
                    // them back to Populate later.
                    mPendingPopulate = true;
                }
            }
            finally
            {
                // calculate how long the loading took and make log
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " DecisionTree Refresh finished and took: " + populationDecisionTree.ElapsedMilliseconds);
                // Elapsed time is read for the log before the stopwatch is stopped.
                populationDecisionTree.Stop();
                populationDecisionTree = null;
            }
		}

		private void insertToolStripMenuItem_Click(object sender, EventArgs e)
		{
			InsertNormal();
		}

		private void InsertNormal()
		{
			// Without a selected, tagged node this does nothing and shows no message.
			if ((mDecisionTreeMngr.msDecisionTree.SelectedNode != null) && (mDecisionTreeMngr.msDecisionTree.SelectedNode.Tag != null))
			{
				if (ReportingDirector.getInstance().ReportingSystem != null)
				{
					if (ReportingDirector.getInstance().ReportingSystem.ReadOnly)
					{
						MessageBox.Show("Cannot insert Normal. Document is locked");
					}
					else
					{
						ReportingDirector.getInstance().InsertNormal(mDecisionTreeMngr.msDecisionTree.SelectedNode.Tag.ToString());
					}
				}
				else
				{
					MessageBox.Show("Cannot insert Normal. No reporting systems are loaded.");
				}
			}
		}

		/// <summary>
		/// Also called directly from Populate with a null EventArgs, which is why it guards against
		/// an existing manager.
		/// </summary>
		private void DecisionTree_Load(object sender, EventArgs e)
		{
			// Populate may have built the manager before the first Load.
			if (mDecisionTreeMngr != null || !UserPreferenceContainer.getInstance().ShowReportHelper || !UserPreferenceContainer.getInstance().ShowDecisionTree)
			{
				return;
			}
			if (this.DesignMode)
			{
				//If we are in design mode, we don't want to initialize this UC
				return;
			}

			mDecisionTreeMngr = new NormalDecisionTreeMngr();
			mDecisionTreeMngr.Reports_Load(this, null);

			// The tree is added after label1, which InitializeComponent already placed in
			// Controls, so Populate uses BringToFront and SendToBack to decide which of the two
			// shows.
			this.Controls.Add(this.mDecisionTreeMngr.msDecisionTree);

			this.mDecisionTreeMngr.msDecisionTree.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.msDecisionTree_MouseDoubleClick);
			this.mDecisionTreeMngr.msDecisionTree.ContextMenuStrip = contextMenuGUI;
			this.mDecisionTreeMngr.msDecisionTree.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.msDecisionTree_KeyPress);
			this.contextMenuGUI.Opening += new CancelEventHandler(this.contextMenuGUI_Opening);
		}

		private void msDecisionTree_KeyPress(object sender, KeyPressEventArgs e)
		{
			if ((e.KeyChar == (char)Keys.Return))
			{
				InsertNormal();
				// Marking the key handled stops the tree from processing Enter any further.
				e.Handled = true;
			}
		}

		private void msDecisionTree_MouseDoubleClick(object sender, MouseEventArgs e)
		{
			InsertNormal();
		}


		private void DecisionTree_VisibleChanged(object sender, EventArgs e)
		{
			// This fires on hide as well as on show. While still hidden, Populate only stores the
			// keys again and keeps the flag set.
			if (mPendingPopulate)
				Populate(ReportingHelper.getInstance().StudyCodeKeys);
		}

		#region Component Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.insertToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.contextMenuGUI = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.label1 = new System.Windows.Forms.Label();
			this.contextMenuGUI.SuspendLayout();
			this.SuspendLayout();
			// 
			// insertToolStripMenuItem
			// 
			this.insertToolStripMenuItem.AccessibleName = "UI";
			this.insertToolStripMenuItem.Name = "insertToolStripMenuItem";
			this.insertToolStripMenuItem.Size = new System.Drawing.Size(152, 22);
			this.insertToolStripMenuItem.Text = "Insert";
			this.insertToolStripMenuItem.Click += new System.EventHandler(this.insertToolStripMenuItem_Click);
			// 
			// contextMenuGUI
			// 
			this.contextMenuGUI.AccessibleName = "UI";
			this.contextMenuGUI.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
			this.insertToolStripMenuItem});
			this.contextMenuGUI.Name = "contextMenuGUI";
			this.contextMenuGUI.Size = new System.Drawing.Size(153, 48);
			// 
			// label1
			// 
			this.label1.AccessibleName = "UI";
			this.label1.Anchor = System.Windows.Forms.AnchorStyles.Top;
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(18, 34);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(152, 13);
			this.label1.TabIndex = 1;
			this.label1.Text = "No data available for this study";
			// 
			// DecisionTree
			// 
			this.AccessibleName = "UI";
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.Controls.Add(this.label1);
			this.Name = "DecisionTree";
			this.Size = new System.Drawing.Size(189, 286);
			this.Load += new System.EventHandler(this.DecisionTree_Load);
			this.VisibleChanged += new System.EventHandler(this.DecisionTree_VisibleChanged);
			this.contextMenuGUI.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#endregion

		#endregion Methods
	}
}
