/*
 * Provides a docked reporting side panel. Its upper split pane holds tabs for decision reporting,
 * reporting aids (sections, AutoText, standard answers, templates) and voice commands, and its
 * lower pane holds an optional data window; a dictation remote, a playback speed control and a
 * volume bar sit below. The constructor stores itself as the static instance and subscribes to
 * static ReportingDirector and speechMagicInterface events, which Dispose unsubscribes. Load and
 * Refresh decide what to show from user preferences combined with Write authorization
 * (ShowHideControls), apply fonts (HandleGui), then share the tab height among the expanded groups
 * (AdjustControlsSize). The splitter position is restored from preferences on the first paint, and
 * later moves are filtered through the isResizing and isSplitterMovedByTheUser flags.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;

using Velneto.RISr2.r2Common;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.r2Common.Event_Handlers;
using EventHandlers = Velneto.RISr2.r2Common.Event_Handlers.EventHandlers;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.r2Common.Login;
using Velneto.RISr2.r2Common.ControlIntercept;

using Velneto.RISr2.Datastore;
using Velneto.RISr2.Datastore.WebReference;

using Velneto.RISr2.DictationControl;

using Velneto.RISr2.UI.Main_Components.DataWindowViewers;

using r2ReportingController.Controls;

using Velneto.RISr2.r2SmControl;
using Velneto.RISr2.DataWindow.DataWindowBase;
using System.Collections.Generic;
using Infragistics.Win.Misc;

namespace Velneto.RISr2.ReportingController
{
    /// <summary>
    /// Implements IComponents by exposing the designer's components container through the
    /// Components property.
    /// </summary>
    public class ReportingHelper : System.Windows.Forms.UserControl, IDisposable, IComponents
    {
        /// <summary>
        /// Holds the most recently constructed instance. The constructor overwrites it, and Dispose
        /// sets it to null, so the next getInstance call builds a fresh control.
        /// </summary>
        private static ReportingHelper _instance;

        /// <summary>
        /// Returns the stored instance. When none exists, or Dispose has cleared it, the
        /// parameterless constructor runs and stores itself, so the assignment below only repeats
        /// that.
        /// </summary>
        public static ReportingHelper getInstance()
        {
            if (_instance == null)
            {
                _instance = new ReportingHelper();
            }
            return _instance;
        }

        #region Enums and Consts

        /// <summary>
        /// Values are numbered explicitly from 0 to 2; mEditMode is the field that holds one of
        /// them.
        /// </summary>
        public enum EditMode
        {
            Decision = 0, AutoText = 1, StandardResponse = 2,
        }

        public const string SAVING_LAYOUT_LOGGER = "SaveUniqueLayout";
        /// <summary>
        /// Shared logger fetched from the cache under SAVING_LAYOUT_LOGGER; the splitter handlers
        /// trace their decisions and any caught exceptions through it.
        /// </summary>
        public static log4net.ILog SavingLayoutLogger = Velneto.RISr2.Lib.LogWriter.LogManager.GetCachedLogger(SAVING_LAYOUT_LOGGER);
        #endregion

        #region Members

        /// <summary>
        /// The field initializer runs before the constructor body, so the subscription check in the
        /// constructor always sees true. Changing IsEnabled later only affects whether DoSetVolume
        /// draws.
        /// </summary>
        private bool mEnabled = true;
        /// <summary>
        /// Set only by DoSetReportingControl from the event sender. DoWCIS, DoRecognizerChanged and
        /// SMGrammarControl_VisibleChanged call LoadGrammarForm through it, so that event must have
        /// fired before any of them runs.
        /// </summary>
        private ReportingDirector mReportingDirector = null;
        /// <summary>
        /// Graphics for the volume bar. SetVolume creates and disposes it on every call, so it is
        /// not kept between calls.
        /// </summary>
        private Graphics g = null;
        /// <summary>
        /// The last control passed to ShowDataWindow(Control), stored even when preferences block
        /// showing it, so ShowHideControls can add it again later.
        /// </summary>
        private Control mDataWindow = null;
        /// <summary>
        /// Cached ShowReportHelper preference that Refresh compares with the current value to
        /// detect a change.
        /// </summary>
        private bool mIsVisible = false;
        /// <summary>
        /// Written only in Refresh; exposed through VisabilityChanged.
        /// </summary>
        private bool mIsVisabilityChanged = false;
        /// <summary>
        /// Study code keys handed to the Populate calls of the decision tree, AutoText and standard
        /// answer controls whenever those parts are shown.
        /// </summary>
        private List<decimal> mStudyCodeKeys = new List<decimal>();
        /// <summary>
        /// Becomes true on the first paint of splitContainer2 and never goes back to false.
        /// </summary>
        private bool m_bWasOpened = false;

        /// <summary>
        /// Set when the recognizer changes while the grammar control is hidden;
        /// SMGrammarControl_VisibleChanged performs the deferred load and clears it.
        /// </summary>
        public bool mPendingLoadGrammar = false;

        /// <summary>
        /// SPS code lookup table, loaded on first use by GetProcedureName or explicitly by
        /// LoadSPSCodes.
        /// </summary>
        public SPSCodes mDSSPSCodes = null;

        #endregion

        #region Public Members

        /// <summary>
        /// Defaults to AutoText; nothing in this class reads or changes it.
        /// </summary>
        public EditMode mEditMode = EditMode.AutoText;

        /// <summary>
        /// Strip at the bottom of the control on which SetVolume paints the level bar.
        /// </summary>
        public PictureBox pictureBox1;

        #endregion

        #region UI Members

        private Infragistics.Win.Misc.UltraExpandableGroupBox ultraExpandableGroupBox1;
        private Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel3;
        private Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel2;
        private SA sa2;
        private Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel7;
        protected System.Windows.Forms.ListBox listBox2;
        private System.Windows.Forms.CheckBox checkBox2;
        private Infragistics.Win.Misc.UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel9;
        private SoundRecorderRemote remoteControl1;
        public SplitContainer splitContainer2;
        /// <summary>
        /// These three keep references to the tab pages so that the Show methods can remove a page
        /// and insert the same object again later.
        /// </summary>
        private TabPage DecisionTreeTabPage = null;
        private TabPage VoiceCommandsTabPage = null;
        private TabPage AutoTextTabPage = null;

        public UltraExpandableGroupBox uegbDatawindow;
        private UltraExpandableGroupBoxPanel uegbpanelDataWindow;

        /// <summary>
        /// Set by the SizeChanged handler and consumed by the next SplitterMoved, which then
        /// accepts the new distance once without restoring the saved one.
        /// </summary>
        public System.Boolean isResizing = false;
        /// <summary>
        /// Set while the user drags the splitter and cleared by the SplitterMoved that follows, so
        /// that move is kept rather than reset to the saved distance.
        /// </summary>
        public System.Boolean isSplitterMovedByTheUser = false;

        #endregion

        #region Designer
        private System.Windows.Forms.TabControl TabAnswer;
        private System.Windows.Forms.TabPage tabPageDecisionTree;
        private DecisionTree decisionTree1;

        private System.Windows.Forms.TabPage tabPageCommands;
        public GrammarForm SMGrammarControl;
        private System.Windows.Forms.TabPage tabPageAutoText;
        private UltraExpandableGroupBox ultraExpandableGroupBox5;
        private UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel6;
        public RPTSections rptSections1;
        private UltraExpandableGroupBox ultraExpandableGroupBox4;
        private UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel4;
        private SA sa1;
        private UltraExpandableGroupBox ultraExpandableGroupBox3;
        private UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel5;
        private AT at1;
        private UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel1;
        private UltraExpandableGroupBox ultraExpandableGroupBox2;
        private UltraExpandableGroupBoxPanel ultraExpandableGroupBoxPanel8;
        private RPTTemplateSelect rptTemplateSelect1;
        private PlayBackSpeed playBackSpeed1;
        private System.ComponentModel.IContainer components = null;
        #endregion

        /// <summary>
        /// Constructs the panel, wires the recording and speech events, applies fonts and arms the
        /// one-time restore of the splitter position.
        /// </summary>
        public ReportingHelper()
        {
            // Stored before InitializeComponent runs, so getInstance already returns this control
            // while the designer code executes.
            _instance = this;
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // The key lookups match tab page Names. They must run right after InitializeComponent,
            // while all three pages are still in the collection; after a page is removed, these
            // fields are the only way to re-insert it.
            AutoTextTabPage = TabAnswer.TabPages["tabPageAutoText"];
            DecisionTreeTabPage = TabAnswer.TabPages["tabPageDecisionTree"];
            VoiceCommandsTabPage = TabAnswer.TabPages["tabPageCommands"];

            if (mEnabled)
            {
                // These events are static, so each subscription keeps this instance reachable
                // until Dispose removes it.
                ReportingDirector.SetVolumeEvent += new IRecordingSystem.SetVolumeEventHandler(DoSetVolume);
                ReportingDirector.SetReportingControlEvent += new System.EventHandler(DoSetReportingControl);
                ReportingDirector.WCISEvent += new System.EventHandler(DoWCIS);
                ReportingDirector.RecognizerChangedEvent += new EventHandlers.StringEventHandler(DoRecognizerChanged);
                ReportingDirector.BeforeRecording += new System.EventHandler(ReportingDirector_BeforeRecording);
                ReportingDirector.BeforeStopRecording += new System.EventHandler(ReportingDirector_BeforeStopRecording);

                // Speech recognition results are routed to the standard answer control
                // (InsertNormal) and the AutoText control (InsertAutoText).
                speechMagicInterface.InsertAutoText += new EventHandlers.StringEventHandler(DoInsertAutoTextBySpeech);
                speechMagicInterface.InsertNormal += new EventHandlers.StringEventHandler(DoInsertNormalBySpeech);
            }

            // Applies the preference fonts before any layout work happens.
            HandleGui();

            // Always false at design time; at run time this is the ShowReportHelper preference,
            // which Refresh uses as its baseline.
            mIsVisible = !DesignTime.Check && UserPreferenceContainer.getInstance().ShowReportHelper;
            // One-shot handler: the first paint restores the saved splitter distance and only then
            // hooks the splitter events.
            splitContainer2.Paint += new System.Windows.Forms.PaintEventHandler(this.splitContainer2_Paint);

        }
        /// <summary>
        /// Runs on the control's thread. If called from another thread, it queues itself with
        /// BeginInvoke and returns at once, and the later call re-enables the tabs and trackbar.
        /// </summary>
        public void ReportingDirector_BeforeStopRecording(object sender, EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandler(ReportingDirector_BeforeStopRecording));
            }
            else
            {
                TabAnswer.Enabled = true;
                remoteControl1.EnableTrckBar();
            }
        }
        /// <summary>
        /// Locks the tabs and the remote's trackbar while recording. It touches the controls
        /// directly without an InvokeRequired check, so the event has to arrive on the thread that
        /// owns this control.
        /// </summary>
        private void ReportingDirector_BeforeRecording(object sender, EventArgs e)
        {
            TabAnswer.Enabled = false;
            remoteControl1.DisableTrckBar();
        }


        #region Protected Methods

        /// <summary>
        /// A new delegate built from the same method and target compares equal to the subscribed
        /// one, so each -= removes the handler that the constructor added.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            ReportingDirector.SetVolumeEvent -= new IRecordingSystem.SetVolumeEventHandler(DoSetVolume);
            ReportingDirector.SetReportingControlEvent -= new System.EventHandler(DoSetReportingControl);
            ReportingDirector.WCISEvent -= new System.EventHandler(DoWCIS);
            ReportingDirector.RecognizerChangedEvent -= new EventHandlers.StringEventHandler(DoRecognizerChanged);
            ReportingDirector.BeforeRecording -= new System.EventHandler(ReportingDirector_BeforeRecording);
            ReportingDirector.BeforeStopRecording -= new System.EventHandler(ReportingDirector_BeforeStopRecording);

            speechMagicInterface.InsertAutoText -= new EventHandlers.StringEventHandler(DoInsertAutoTextBySpeech);
            speechMagicInterface.InsertNormal -= new EventHandlers.StringEventHandler(DoInsertNormalBySpeech);

            // Clears the static reference so that getInstance will build a new panel after this
            // one is disposed.
            _instance = null;

            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #endregion

        #region Public Properties

        public bool Pinned
        {
            get;
            set;
        }

        /// <summary>
        /// Wraps mEnabled. Setting it after construction does not unsubscribe any events; it only
        /// gates DoSetVolume.
        /// </summary>
        public bool IsEnabled
        {
            get
            {
                return this.mEnabled;
            }
            set
            {
                this.mEnabled = value;
            }
        }

        public AT AutoText
        {
            get
            {
                return at1;
            }
        }

        public SA StandardReport
        {
            get
            {
                return sa1;
            }
        }

        /// <summary>
        /// Returns the same control as RPTTemplateSelector.
        /// </summary>
        public RPTTemplateSelect Template
        {
            get
            {
                return rptTemplateSelect1;
            }
        }

        public r2ReportingController.Controls.DecisionTree DecisionTree
        {
            get
            {
                return decisionTree1;
            }
        }

        public RPTSections ReporSections
        {
            get
            {
                return rptSections1;
            }
        }

        public RPTTemplateSelect RPTTemplateSelector {
            get {
                return rptTemplateSelect1;
            }
        }

        /// <summary>
        /// True after a Refresh that saw the ShowReportHelper preference change while the user has
        /// Write access to the form. A Refresh with no change resets it to false; a change without
        /// Write access leaves the previous value in place.
        /// </summary>
        public Boolean VisabilityChanged
        {
            get
            {
                return mIsVisabilityChanged;
            }
        }

        /// <summary>
        /// The setter replaces the list reference. The Show methods read the list again each time
        /// they populate a control, so a new list takes effect on the next show.
        /// </summary>
        public List<decimal> StudyCodeKeys
        {
            get
            {
                return this.mStudyCodeKeys;
            }
            set
            {
                this.mStudyCodeKeys = value;
            }
        }

        public bool WasOpened
        {
            get { return this.m_bWasOpened; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Attaches the dictation control to the remote and copies its enabled state. A null
        /// control leaves the remote enabled.
        /// </summary>
        public void setDictationControl(SoundRecorderUI aDictControl)
        {
            remoteControl1.DictationControl = aDictControl;
            if (aDictControl != null)
            {
                remoteControl1.Enabled = aDictControl.Enabled;
            }
            else
            {
                remoteControl1.Enabled = true;
            }
        }

        public void MoveToFirstUserInput(Boolean aConsiderJumpFields)
        {
            rptSections1.MoveToFirstUserInput(aConsiderJumpFields);
        }

        public DocumentMapViewer DocumentMapViewer
        {
            get
            {
                return rptSections1.DocumentMapViewer;
            }
        }

        public void setPatientKey(RISContext aContext)
        {
        }

        private void patientHistory1_ChangesMade(object sender, EventArgs e)
        {
            ReportingDirector.getInstance().PatientHistoryChanged();
        }

        private void patientHistory1_SetUserInputEvent(Hashtable aUserInputs, Boolean aReplaceSection)
        {
            ReportingDirector.getInstance().SetUserInput(aUserInputs, aReplaceSection);
        }

        /// <summary>
        /// Loads the voice command grammar into SMGrammarControl only when the helper and voice
        /// commands are both enabled in preferences and the user has Write access to both the form
        /// and the voice commands. Otherwise it returns without doing anything.
        /// </summary>
        public void LoadGrammarForm()
        {
            if (UserPreferenceContainer.getInstance().ShowReportHelper == false
                || AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.OpenForm") != AuthLevelEnum.Write
              || UserPreferenceContainer.getInstance().ShowVoiceCommands == false)
                return;
            if (AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.VoiceCommands.OpenForm") != AuthLevelEnum.Write)
                return;
            ReportingDirector.getInstance().LoadGrammarForm(SMGrammarControl);
        }

        /// <summary>
        /// Looks up an SPS code description by key and loads the lookup table on first use. The row
        /// is found twice, once for the null test and once for the return value; a description that
        /// reads as null yields an empty string.
        /// </summary>
        public string GetProcedureName(decimal aKey)
        {
            if (mDSSPSCodes == null)
            {
                LoadSPSCodes();
            }
            if (mDSSPSCodes.SPS_CODE.FindBySPS_CODE_KEY(aKey).DESCRIPTION != null)
                return mDSSPSCodes.SPS_CODE.FindBySPS_CODE_KEY(aKey).DESCRIPTION;
            else
                return "";
        }

        /// <summary>
        /// Fills a new lookup dataset through the datastore and only then assigns it to the field,
        /// so mDSSPSCodes changes only after loadLookupTable returns.
        /// </summary>
        public void LoadSPSCodes()
        {
            SPSCodes lSPSCodes = new SPSCodes();
            RISDataStore.getInstance().loadLookupTable(lSPSCodes);
            mDSSPSCodes = lSPSCodes;
            lSPSCodes = null;
        }

        /// <summary>
        /// Records the control first, then returns early unless both the helper and the radiologist
        /// summary data window are enabled. Controls.Clear removes the previous control from the
        /// panel without disposing it. A null argument just empties the panel.
        /// </summary>
        public void ShowDataWindow(Control aControl)
        {
            mDataWindow = aControl;
            if( UserPreferenceContainer.getInstance().ShowReportHelper == false 
                || UserPreferenceContainer.getInstance().ShowRadiologistSummaryDW == false)
                return;

            uegbpanelDataWindow.Controls.Clear();
            if (aControl != null)
            {
                uegbpanelDataWindow.Controls.Add(aControl);
                aControl.Dock = DockStyle.Fill;
            }
            // Called directly with null arguments, which the handler ignores, so the new control's
            // suspend state matches the current expanded state.
            uegbDatawindow_ExpandedStateChanged(null, null);
        }

        /// <summary>
        /// Each Show method from here on follows the same pattern: off the UI thread it queues
        /// itself through BeginInvoke with the same argument and returns, so the change is applied
        /// later and asynchronously.
        /// </summary>
        public void ShowPlaybackSpeedControl(bool value)
        {
            if (this.InvokeRequired == false)
                this.playBackSpeed1.Visible = value;
            else
                this.BeginInvoke(new EventHandlers.BooleanEventHandler(ShowPlaybackSpeedControl), new object[] { value });
        }

        /// <summary>
        /// Adds the decision tree tab at index 0 so it is always first. It repopulates from
        /// StudyCodeKeys only when the page was absent, so repeated true calls do not reload.
        /// Removing the page keeps the object in DecisionTreeTabPage.
        /// </summary>
        public void ShowDecisionTree(bool value)
        {
            if (this.InvokeRequired == false)
            {
                if (value)
                {
                    if (this.TabAnswer.TabPages.Contains(DecisionTreeTabPage) == false)
                    {
                        this.TabAnswer.TabPages.Insert(0, DecisionTreeTabPage);
                        // Reads the keys through the static instance, which is this control as
                        // long as it is the last one constructed.
                        this.DecisionTree.Populate(ReportingHelper.getInstance().StudyCodeKeys);
                    }
                }
                else
                {
                    if (this.TabAnswer.TabPages.Contains(DecisionTreeTabPage))
                    {
                        TabAnswer.TabPages.Remove(DecisionTreeTabPage);
                    }
                }
            }
            else
            {
                this.BeginInvoke(new EventHandlers.BooleanEventHandler(ShowDecisionTree), new object[] { value });
            }
        }

        public void ShowVoiceCommands(bool value)
        {
            if (this.InvokeRequired == false)
            {
                if (value)
                {
                    if (this.TabAnswer.TabPages.Contains(VoiceCommandsTabPage) == false)
                    {
                        // Both branches of the condition produce Count (an empty collection gives
                        // 0), so the voice commands tab is always appended as the last tab.
                        int index = (this.TabAnswer.TabPages.Count > 0) ? this.TabAnswer.TabPages.Count : 0;
                        this.TabAnswer.TabPages.Insert(index, VoiceCommandsTabPage);
                    }
                }
                else
                {
                    if (this.TabAnswer.TabPages.Contains(VoiceCommandsTabPage))
                    {
                        TabAnswer.TabPages.Remove(VoiceCommandsTabPage);
                    }

                }
            }
            else
            {
                this.BeginInvoke(new EventHandlers.BooleanEventHandler(ShowVoiceCommands), new object[] { value });
            }
        }

        public void ShowReporting(bool value)
        {
            if (this.InvokeRequired == false)
            {
                if (value)
                {
                    if (this.TabAnswer.TabPages.Contains(AutoTextTabPage) == false)
                    {
                        // Inserts after the decision tree when that tab is present, otherwise
                        // first. For example, with only voice commands present, index 0 places
                        // Reporting before it.
                        int index = (this.TabAnswer.TabPages.Contains(DecisionTreeTabPage)) ? 1 : 0;
                        this.TabAnswer.TabPages.Insert(index, AutoTextTabPage);
                    }
                }
                else
                {
                    if (this.TabAnswer.TabPages.Contains(AutoTextTabPage))
                    {
                        TabAnswer.TabPages.Remove(AutoTextTabPage);
                    }

                }
            }
            else
            {
                this.BeginInvoke(new EventHandlers.BooleanEventHandler(ShowReporting), new object[] { value });
            }
        }

        /// <summary>
        /// Toggles the AutoText group. Every show repopulates from StudyCodeKeys and rebuilds the
        /// tree, even if the group was already visible.
        /// </summary>
        public void ShowAT(bool value)
        {
            if (this.InvokeRequired == false)
            {
                this.ultraExpandableGroupBox3.Visible = value;

                if (value)
                {
                    AutoText.Populate(ReportingHelper.getInstance().StudyCodeKeys);
                    AutoText.LoadNodesCollectionToTree();
                }
            }
            else
            {
                this.BeginInvoke(new EventHandlers.BooleanEventHandler(ShowAT), new object[] { value });
            }
        }

        /// <summary>
        /// Same as ShowAT, applied to the standard answers group and its control.
        /// </summary>
        public void ShowSA(bool value)
        {
            if (this.InvokeRequired == false)
            {
                this.ultraExpandableGroupBox4.Visible = value;

                if (value)
                {
                    StandardReport.Populate(ReportingHelper.getInstance().StudyCodeKeys);
                    StandardReport.LoadNodesCollectionToTree();
                }
            }
            else
            {
                this.BeginInvoke(new EventHandlers.BooleanEventHandler(ShowSA), new object[] { value });
            }
        }

        /// <summary>
        /// Only toggles the templates group; its content is not reloaded here.
        /// </summary>
        public void ShowTemplates(bool value)
        {
            if (this.InvokeRequired == false)
            {
                this.ultraExpandableGroupBox2.Visible = value;
            }
            else
            {
                this.BeginInvoke(new EventHandlers.BooleanEventHandler(ShowTemplates), new object[] { value });
            }
        }

        /// <summary>
        /// Only toggles the reporting sections group.
        /// </summary>
        public void ShowReportingSections(bool value)
        {
            if (this.InvokeRequired == false)
            {
                this.ultraExpandableGroupBox5.Visible = value;
            }
            else
            {
                this.BeginInvoke(new EventHandlers.BooleanEventHandler(ShowReportingSections), new object[] { value });
            }
        }

        /// <summary>
        /// Hiding the data window moves the splitter to the container height so that the tabs take
        /// the freed space. Showing it restores the expanded state from the
        /// ReportingHelperDWExpanded preference. When called from ShowHideControls, the
        /// FixedPanel.None set here is replaced by Panel2 at the end of that method.
        /// </summary>
        public void ShowDataWindow(bool value)
        {
            if (this.InvokeRequired == false)
            {
                this.uegbDatawindow.Visible = value;
                if (!value)
                {
                    // Once the first paint has hooked SplitterMoved, this change goes through
                    // splitContainer2_SplitterMoved like any other move that was not made by the
                    // user.
                    this.splitContainer2.SplitterDistance = this.splitContainer2.Size.Height;
                }
                if(value)
                {
                    if (UserPreferenceContainer.getInstance().ReportingHelperDWExpanded)
                    {
                        this.uegbDatawindow.Expanded = true;
                        splitContainer2.FixedPanel = FixedPanel.None;
                    }
                    else 
                    {
                        
                       this.uegbDatawindow.Expanded = false;
                    } 
                }
            }
            else
            {
                this.BeginInvoke(new EventHandlers.BooleanEventHandler(ShowDataWindow), new object[] { value });
            }
        }

        /// <summary>
        /// Runs once. It detaches itself first, marks the panel as opened, and applies the saved
        /// ReportingHelperDWSplitter distance before attaching the SplitterMoved, SplitterMoving
        /// and SizeChanged handlers, so that restoring the distance does not trigger them.
        /// </summary>
        private void splitContainer2_Paint(object sender, PaintEventArgs e)
        {
            splitContainer2.Paint -= new PaintEventHandler(this.splitContainer2_Paint);

            this.m_bWasOpened = true;

            splitContainer2.SplitterDistance = UserPreferenceContainer.getInstance().ReportingHelperDWSplitter;

            splitContainer2.SplitterMoved += new SplitterEventHandler(splitContainer2_SplitterMoved);
            splitContainer2.SplitterMoving += new SplitterCancelEventHandler(splitContainer2_SplitterMoving);
            splitContainer2.SizeChanged += new EventHandler(this.splitContainer2_SizeChanged);
        }

        /// <summary>
        /// Re-evaluates visibility, fonts and sizes. ShowReportHelper is compared with the cached
        /// value; for example, cached true and preference now false with Write access gives
        /// VisabilityChanged true and caches false. base.Refresh then repaints.
        /// </summary>
        public override void Refresh()
        {
            if (this.mIsVisible != UserPreferenceContainer.getInstance().ShowReportHelper)
            {
		if (AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.OpenForm") == AuthLevelEnum.Write)
                {
                    mIsVisabilityChanged = true;
                }
                this.mIsVisible = UserPreferenceContainer.getInstance().ShowReportHelper;
            }
            else
            {
                this.mIsVisabilityChanged = false;
            }
            // It is mandatory to gather into the same refresh method functions that deal with resources
            // Since it has been called from differents places
            this.ShowHideControls();
            this.HandleGui();
            // After ShowHideControls since the height of the panel must be set according the controls visibility
            this.AdjustControlsSize(this.splitContainer2.Panel1.Height);

            base.Refresh();
        }

        /// <summary>
        /// Wired in InitializeComponent, so every height change of the upper pane reallocates the
        /// group heights.
        /// </summary>
        private void Panel1_SizeChanged(object sender, EventArgs e)
        {
            this.AdjustControlsSize(((Control)sender).Height);
        }

        /// <summary>
        /// Splits PanelHeight among the expanded groups on the Reporting tab. AutoText and standard
        /// answers count in nbControlsExpanded; sections and templates, when expanded, count in
        /// nbControlsCollapsed. First the height of the collapsed groups is removed; then each
        /// expanded group gets a ratio of what remains. The ratios for every combination sum to 1,
        /// and an expanded group is resized only in the case where that group counts.
        /// </summary>
        public void AdjustControlsSize(int PanelHeight)
        {
            int nbControlsExpanded = 0;
            int nbControlsCollapsed = 0;
            int ControlsCollapsedDeltaHeight = 0;
            double ControlExpHeight = 0;
            double ControlColHeight = 0;
            int ColHeight = 0;

            // First, we store the controls visibility which has been determined by the current resources.

            bool ShowRS = !DesignTime.Check && UserPreferenceContainer.getInstance().ShowSections && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.Reporting.ReportingSelections.OpenForm") == AuthLevelEnum.Write;
            // Each flag is false at design time; otherwise it needs the preference and Write
            // access. Sections and templates use the same authorization key.
            bool ShowAT = !DesignTime.Check && UserPreferenceContainer.getInstance().ShowAT && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.Reporting.AutoText.OpenForm") == AuthLevelEnum.Write;
            bool ShowSA = !DesignTime.Check && UserPreferenceContainer.getInstance().ShowSA && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.Reporting.StandardAnswers.OpenForm") == AuthLevelEnum.Write;
            bool ShowTemplate = !DesignTime.Check && UserPreferenceContainer.getInstance().ShowTemplates && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.Reporting.ReportingSelections.OpenForm") == AuthLevelEnum.Write;

            // The number of controls resizable is given by the number of controls which are both Visible (according to resources) and Expanded
            // Else, they will be considered as unresizable
            if ((ShowRS || this.ultraExpandableGroupBox5.Visible) && this.ultraExpandableGroupBox5.Expanded)
                nbControlsCollapsed++;
            // A group counts when it is permitted or currently visible. Visible reads false while
            // a parent is hidden, such as an unselected tab page, so the permission flags keep the
            // counts stable in that case.
            if ((ShowAT || this.ultraExpandableGroupBox3.Visible) && this.ultraExpandableGroupBox3.Expanded)
                nbControlsExpanded++;
            if ((ShowSA || this.ultraExpandableGroupBox4.Visible) && this.ultraExpandableGroupBox4.Expanded)
                nbControlsExpanded++;
            if ((ShowTemplate || this.ultraExpandableGroupBox2.Visible) && this.ultraExpandableGroupBox2.Expanded)
                nbControlsCollapsed++;

            // The number of controls considered as unresizable is given by the number of controls which are either Visible (not in the permanentely masked Controls), either Collapsed
            // The Height of unresizable controls won't be set by this method.
            if ((ShowRS || this.ultraExpandableGroupBox5.Visible) && !this.ultraExpandableGroupBox5.Expanded)
            {
                // Every collapsed group adds one to the count, but ColHeight keeps only the height
                // of the last one found in the order sections, AutoText, standard answers,
                // templates; the subtraction multiplies that single height by the count.
                ControlsCollapsedDeltaHeight++;
                ColHeight = ultraExpandableGroupBox5.Height;
            }
            if ((ShowAT || this.ultraExpandableGroupBox3.Visible) && !this.ultraExpandableGroupBox3.Expanded)
            {
                ControlsCollapsedDeltaHeight++;
                ColHeight = ultraExpandableGroupBox3.Height;
            }
            if ((ShowSA || this.ultraExpandableGroupBox4.Visible) && !this.ultraExpandableGroupBox4.Expanded)
            {
                ControlsCollapsedDeltaHeight++;
                ColHeight = ultraExpandableGroupBox4.Height;
            }
            if ((ShowTemplate || this.ultraExpandableGroupBox2.Visible) && !this.ultraExpandableGroupBox2.Expanded)
            {
                ControlsCollapsedDeltaHeight++;
                ColHeight = ultraExpandableGroupBox2.Height;
            }

            // Second, we determine the ratio used for the resizing according to the controls states. The controls Visibility should have been already set.
            if (nbControlsExpanded == 2 && nbControlsCollapsed == 2)
            {
                // Example with all four expanded and PanelHeight 400: AutoText and standard
                // answers get 0.30 × 400 = 120 each, sections and templates get 0.20 × 400 = 80
                // each, for a total of 400.
                ControlExpHeight = 0.30;
                ControlColHeight = 0.20;
            }

            if (nbControlsExpanded == 2 && nbControlsCollapsed == 1)
            {
                // With sections expanded and templates collapsed: 0.35 + 0.35 + 0.30 = 1.00.
                ControlExpHeight = 0.35;
                ControlColHeight = 0.30;
            }

            // Two groups of the same kind share the height equally.
            if (nbControlsExpanded == 2 && nbControlsCollapsed == 0 || nbControlsExpanded == 0 && nbControlsCollapsed == 2)
            {
                ControlExpHeight = 0.50;
                ControlColHeight = 0.50;
            }

            if (nbControlsExpanded == 1 && nbControlsCollapsed == 2)
            {
                // Example: AutoText collapsed at height 26, the other three expanded, PanelHeight
                // 400. 400 − 26 = 374; standard answers get (int)(0.40 × 374) = 149, and sections
                // and templates get (int)(0.30 × 374) = 112 each.
                ControlExpHeight = 0.40;
                ControlColHeight = 0.30;
            }

            if (nbControlsExpanded == 1 && nbControlsCollapsed == 1)
            {
                ControlExpHeight = 0.60;
                ControlColHeight = 0.40;
            }
            
            if (nbControlsExpanded == 1 && nbControlsCollapsed == 0 || nbControlsExpanded == 0 && nbControlsCollapsed == 1)
            {
                // A single expanded group takes all the remaining height. With none expanded the
                // ratios stay 0, but then no group is resized.
                ControlExpHeight = 1.00;
                ControlColHeight = 1.00;
            }

            // Third, as controls may have become considered as resizable or not, we take it into account in the height of the panel available
            PanelHeight -= ControlsCollapsedDeltaHeight * ColHeight;

            // Fourth, we resize the expanded and resizable controls with the height being captured according to their visibility and the ratio resulting from the controls states
            if ((ShowRS || this.ultraExpandableGroupBox5.Visible) && this.ultraExpandableGroupBox5.Expanded)
                ultraExpandableGroupBox5.Height = (int)(PanelHeight * ControlColHeight);
            if ((ShowAT || this.ultraExpandableGroupBox3.Visible) && this.ultraExpandableGroupBox3.Expanded)
                ultraExpandableGroupBox3.Height = (int)(PanelHeight * ControlExpHeight);
            if ((ShowSA || this.ultraExpandableGroupBox4.Visible) && this.ultraExpandableGroupBox4.Expanded)
                ultraExpandableGroupBox4.Height = (int)(PanelHeight * ControlExpHeight);
            if ((ShowTemplate || this.ultraExpandableGroupBox2.Visible) && this.ultraExpandableGroupBox2.Expanded)
                ultraExpandableGroupBox2.Height = (int)(PanelHeight * ControlColHeight);
            
        }

        /// <summary>
        /// Handles expand and collapse for all four Reporting groups. It resizes the groups, then
        /// moves the splitter down and back by one pixel to force the panels to lay out again.
        /// SplitterMoved and Panel1 SizeChanged are detached during this nudge, so it neither
        /// triggers another resize nor passes through the saved-layout logic.
        /// </summary>
        private void uExpandedStateChanged(object sender, EventArgs e)
        {
            this.AdjustControlsSize(this.splitContainer2.Panel1.Height);
            // It is mandatory to do this resize in order to avoid bugs for further resizes of the panel
            // By default we will let the panel as it is
            this.splitContainer2.SplitterMoved -= new SplitterEventHandler(splitContainer2_SplitterMoved);
            splitContainer2.Panel1.SizeChanged -= new EventHandler(Panel1_SizeChanged);

            splitContainer2.SplitterDistance += 1;
            splitContainer2.SplitterDistance -= 1;

            splitContainer2.Panel1.SizeChanged += new EventHandler(Panel1_SizeChanged);
            this.splitContainer2.SplitterMoved += new SplitterEventHandler(splitContainer2_SplitterMoved);
        }

        public void ResetPlaybackSpeedTone()
        {
            this.playBackSpeed1.ResetValues();
        }
        #endregion

        #region Public Events

        /// <summary>
        /// Signature used to marshal SetVolume and DoSetVolume onto the UI thread.
        /// </summary>
        public delegate void DoSetVolumeCallback(int a, int b);

        #endregion

        #region Private Methods

        private void ClearControlsWithDispose(IList lstControls)
        {
            if (lstControls.Count == 0)
                return;
            ArrayList arrControls = new ArrayList();

            foreach (IDisposable ctrl in lstControls)
            {
                arrControls.Add(ctrl);
            }
            arrControls.Reverse();
            lstControls.Clear();

            foreach (IDisposable c in arrControls)
            {
                c.Dispose();
            }
        }

        /// <summary>
        /// Builds a list of study code keys from the context's PPS rows. A row with a PPS_CODE_KEY
        /// contributes it directly. Otherwise the first SPS_X_PPS row with the same PPS_KEY leads
        /// to the first SPS row with that SPS_ID, whose SPS_CODE_KEY is added. Rows with no link
        /// add nothing, and duplicates are kept.
        /// </summary>
        public List<decimal> GetStudiesList(RISContext aFormContext)
        {
            // RAD-18179. We are using the LogId # that we chose which was 124967
            Logging.Logger.Log(124967, "UpdateLinkedStudiesList entered");

            List<decimal> nList = new List<decimal>();

            // we need to get the rads being doctored out of the list.
            for (int x = 0; x < aFormContext.DSC.ppsDetail.PPS.Count; x++)
            {
                if (aFormContext.DSC.ppsDetail.PPS[x].IsPPS_CODE_KEYNull() == false)
                {
                    nList.Add(aFormContext.DSC.ppsDetail.PPS[x].PPS_CODE_KEY);
                }
                else
                {
                    // The filter is built by concatenation, for example "PPS_KEY=42", so the
                    // comparison is numeric. Only the first matching link row is used.
                    PPSDetail.SPS_X_PPSRow[] spsxppsrow = (PPSDetail.SPS_X_PPSRow[])aFormContext.DSC.ppsDetail.SPS_X_PPS.Select(aFormContext.DSC.ppsDetail.SPS_X_PPS.PPS_KEYColumn.ColumnName + "=" + aFormContext.DSC.ppsDetail.PPS[x].PPS_KEY);

                    if (spsxppsrow.Length > 0)
                    {
                        SPSDetail.SPSRow[] spsrow = (SPSDetail.SPSRow[])aFormContext.DSC.spsDetail.SPS.Select(aFormContext.DSC.spsDetail.SPS.SPS_IDColumn.ColumnName + "=" + spsxppsrow[0].SPS_ID);
                        if (spsrow.Length > 0)
                        {
                            nList.Add(spsrow[0].SPS_CODE_KEY);
                        }
                    }
                }
            }

            return nList;
        }

        #endregion

        #region DoEvents

        /// <summary>
        /// Draws the level bar. vol − vor is clamped at 0 and taken as a percentage of the client
        /// width, with integer math multiplying before dividing. For example, vol 70 and vor 20
        /// give 50, and a 298-pixel client width gives a bar 149 pixels wide. The background is
        /// cleared first and the bar is drawn 2 pixels shorter at the top and bottom.
        /// </summary>
        private void SetVolume(int vol, int vor)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new DoSetVolumeCallback(SetVolume), new object[] { vol, vor });
            }
            else
                if (pictureBox1.Visible)
            {
                vol -= vor;
                if (vol < 0) vol = 0;
                // Drawing goes straight to the screen and is not kept, so the next repaint of the
                // picture box erases the bar until another volume event arrives.
                g = pictureBox1.CreateGraphics();
                SolidBrush blackBrush = new SolidBrush(pictureBox1.BackColor);
                Rectangle r = pictureBox1.ClientRectangle;
                System.Drawing.Drawing2D.LinearGradientBrush greenRedBrush =
                    new System.Drawing.Drawing2D.LinearGradientBrush(r, Color.LawnGreen,
                                    Color.Red,
                                    System.Drawing.Drawing2D.LinearGradientMode.Horizontal);
                g.FillRectangle(blackBrush, r);
                r.Inflate(0, -2);
                r.Width = pictureBox1.ClientRectangle.Width * vol / 100;
                g.FillRectangle(greenRedBrush, r);
                blackBrush.Dispose();
                greenRedBrush.Dispose();
                g.Dispose();

            }
        }

        /// <summary>
        /// Handler for SetVolumeEvent. It marshals to the UI thread and draws only while mEnabled
        /// is true.
        /// </summary>
        public void DoSetVolume(int a, int b)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new DoSetVolumeCallback(DoSetVolume), new object[] { a, b });
            }
            else
            {
                if (mEnabled == true)
                {
                    this.SetVolume(a, b);
                }
            }
        }

        /// <summary>
        /// Caches the director that raised the event. A sender of another type makes this cast
        /// throw InvalidCastException.
        /// </summary>
        protected void DoSetReportingControl(object sender, System.EventArgs e)
        {
            mReportingDirector = (ReportingDirector)sender;
        }

        /// <summary>
        /// On the UI thread, reloads the grammar, makes sure the voice commands tab exists and
        /// selects it, and shows the parent form if it is hidden. Selecting the tab makes
        /// SMGrammarControl visible through TabAnswer_Selected.
        /// </summary>
        protected void DoWCIS(object sender, System.EventArgs e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new System.EventHandler(DoWCIS), new object[] { sender, e });
            }
            else
            {
                mReportingDirector.LoadGrammarForm(SMGrammarControl);

                ShowVoiceCommands(true);
                TabAnswer.SelectedTab = tabPageCommands;

                if(!this.ParentForm.Visible)
                this.ParentForm.Visible = true;
            }

            return;
        }

        /// <summary>
        /// Reloads the grammar at once if the grammar control is visible. Otherwise it sets
        /// mPendingLoadGrammar so the load happens the next time the control becomes visible.
        /// </summary>
        protected void DoRecognizerChanged(string e)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new EventHandlers.StringEventHandler(DoRecognizerChanged), new object[] { e });
            }
            else
            {
                if ((SMGrammarControl != null) && (SMGrammarControl.Visible))
                {
                    mReportingDirector.LoadGrammarForm(SMGrammarControl);
                }
                else
                {
                    mPendingLoadGrammar = true;
                }
            }

            return;
        }

        /// <summary>
        /// Recognized text goes to the standard answer control with both flags false; AutoText
        /// insertion below passes true as the first flag.
        /// </summary>
        private void DoInsertNormalBySpeech(string e)
        {
            sa1.Insert(e, false, false);
        }

        public void DoInsertAutoTextBySpeech(string e)
        {
            at1.Insert(e, true, false);
        }

        /// <summary>
        /// Performs a grammar load that was deferred while the control was hidden. The flag is
        /// cleared only after the load call returns.
        /// </summary>
        private void SMGrammarControl_VisibleChanged(object sender, EventArgs e)
        {
            if (SMGrammarControl.Visible)
            {
                if (mPendingLoadGrammar)
                {
                    mReportingDirector.LoadGrammarForm(SMGrammarControl);
                    mPendingLoadGrammar = false;
                }
            }
        }

        /// <summary>
        /// Shows the grammar control only while the voice commands tab is selected, matching pages
        /// by Name. Making it visible triggers SMGrammarControl_VisibleChanged.
        /// </summary>
        private void TabAnswer_Selected(object sender, TabControlEventArgs e)
        {
            if (e.TabPage != null)
            {
                if (e.TabPage.Name == tabPageCommands.Name)
                    SMGrammarControl.Visible = true;
                else
                    SMGrammarControl.Visible = false;
            }

        }
        #endregion

        #region Designer

        /// <summary>
        /// At run time, passes the control to GUIIntercept before it is displayed, then decides
        /// visibility and sizes. At design time, nothing runs.
        /// </summary>
        private void ReportingHelper_Load(object sender, EventArgs e)
        {
            if (!DesignTime.Check)
            {
                GUIIntercept.BeforeGUIObjectDisplayed(this);
                this.ShowHideControls();
                // Adjust sizes just to update 
                this.AdjustControlsSize(splitContainer2.Panel1.Height);
            }
        }

        /// <summary>
        /// Design time uses a default preference object and a fixed font. At run time the style
        /// names are parsed with Enum.Parse, so a value that is not a FontStyle name throws
        /// ArgumentException. The group headers take only the body font size, in Arial. Each call
        /// creates new Font objects.
        /// </summary>
        public void HandleGui()
        {
            UserPreferenceContainer up;
            if (!DesignTime.Check)
                up = UserPreferenceContainer.getInstance();
            else
                up = new UserPreferenceContainer();

            this.TabAnswer.Font = (DesignTime.Check) ? new Font("MS Sans Serif", 9F, System.Drawing.FontStyle.Regular) : new System.Drawing.Font(up.ReportTabNameFont, up.ReportTabNameFontSize, (FontStyle)Enum.Parse(typeof(FontStyle), up.ReportTabNameFontStyle));
            this.ultraExpandableGroupBox2.Font = (DesignTime.Check) ? new Font("MS Sans Serif", 9F, System.Drawing.FontStyle.Regular) : new Font("Arial", up.ReportTabBodyFontSize);
            this.ultraExpandableGroupBox3.Font = (DesignTime.Check) ? new Font("MS Sans Serif", 9F, System.Drawing.FontStyle.Regular) : new Font("Arial", up.ReportTabBodyFontSize);
            this.ultraExpandableGroupBox4.Font = (DesignTime.Check) ? new Font("MS Sans Serif", 9F, System.Drawing.FontStyle.Regular) : new Font("Arial", up.ReportTabBodyFontSize);
            this.ultraExpandableGroupBox5.Font = (DesignTime.Check) ? new Font("MS Sans Serif", 9F, System.Drawing.FontStyle.Regular) : new Font("Arial", up.ReportTabBodyFontSize);

            this.at1.TreeView.Font = (DesignTime.Check) ? new Font("MS Sans Serif", 9F, System.Drawing.FontStyle.Regular) : new System.Drawing.Font(up.ReportTabBodyFont, up.ReportTabBodyFontSize, (FontStyle)Enum.Parse(typeof(FontStyle), up.ReportTabBodyFontStyle));
            this.sa1.TreeView.Font = (DesignTime.Check) ? new Font("MS Sans Serif", 9F, System.Drawing.FontStyle.Regular) : new System.Drawing.Font(up.ReportTabBodyFont, up.ReportTabBodyFontSize, (FontStyle)Enum.Parse(typeof(FontStyle), up.ReportTabBodyFontStyle));
            this.rptTemplateSelect1.Font = (DesignTime.Check) ? new Font("MS Sans Serif", 9F, System.Drawing.FontStyle.Regular) : new System.Drawing.Font(up.ReportTabBodyFont, up.ReportTabBodyFontSize, (FontStyle)Enum.Parse(typeof(FontStyle), up.ReportTabBodyFontStyle));
            this.rptSections1.Font = (DesignTime.Check) ? new Font("MS Sans Serif", 9F, System.Drawing.FontStyle.Regular) : new System.Drawing.Font(up.ReportTabBodyFont, up.ReportTabBodyFontSize, (FontStyle)Enum.Parse(typeof(FontStyle), up.ReportTabBodyFontStyle));
            this.decisionTree1.Font = (DesignTime.Check) ? new Font("MS Sans Serif", 9F, System.Drawing.FontStyle.Regular) : new System.Drawing.Font(up.ReportTabBodyFont, up.ReportTabBodyFontSize, (FontStyle)Enum.Parse(typeof(FontStyle), up.ReportTabBodyFontStyle));
        }

        /// <summary>
        /// Encapsulate tabs show / hide logic
        /// Caution : UEgB visibility are handled with resources considerations in ShowHideControl method
        /// </summary>
        private void ShowHideControls()
        {
            // Each section shows its part only when its preference is on and the user has Write
            // access. Its content is refreshed before it is shown, and otherwise the part is
            // hidden. Voice commands are also hidden whenever side-by-side reporting is available
            // to the user.
            if (UserPreferenceContainer.getInstance().ShowDecisionTree && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.DecisionReporting.OpenForm") == AuthLevelEnum.Write)
            {
                this.DecisionTree.Refresh();
                this.ShowDecisionTree(true);
            }
            else
                this.ShowDecisionTree(false);

            if (UserPreferenceContainer.getInstance().ShowReporting && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.Reporting.OpenForm") == AuthLevelEnum.Write)
            {
                this.ShowReporting(true);
            }
            else
                this.ShowReporting(false);

            if (UserPreferenceContainer.getInstance().ShowVoiceCommands && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.VoiceCommands.OpenForm") == AuthLevelEnum.Write 
                && ReportingModeHelper.IsSideBySideReportingAvailableForUser() == false)
            {
                this.LoadGrammarForm();
                this.ShowVoiceCommands(true);
            }
            else
                this.ShowVoiceCommands(false);

            if (UserPreferenceContainer.getInstance().ShowSections && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.Reporting.ReportingSelections.OpenForm") == AuthLevelEnum.Write)
            {
                this.ReporSections.Refresh();
                ShowReportingSections(true);
            }
            else
                ShowReportingSections(false);

            if (UserPreferenceContainer.getInstance().ShowAT && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.Reporting.AutoText.OpenForm") == AuthLevelEnum.Write)
            {
                this.AutoText.Refresh();
                this.ShowAT(true);
            }
            else
                this.ShowAT(false);

            if (UserPreferenceContainer.getInstance().ShowSA && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.Reporting.StandardAnswers.OpenForm") == AuthLevelEnum.Write)
            {
                this.StandardReport.Refresh();
                this.ShowSA(true);
            }
            else
                this.ShowSA(false);

            if (UserPreferenceContainer.getInstance().ShowTemplates && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.Reporting.ReportingSelections.OpenForm") == AuthLevelEnum.Write)
            {
                this.Template.Refresh();
                ShowTemplates(true);
            }
            else
                ShowTemplates(false);

            // Re-adds the stored data window control before showing the group.
            // ShowDataWindow(Control) has its own preference check.
            if (UserPreferenceContainer.getInstance().ShowRadiologistSummaryDW && AuthorizationManager.GetAuthLevelCurrentUser("UI.PPS.ReportingHelper.DataWindow.OpenForm") == AuthLevelEnum.Write)
            {
                ShowDataWindow(mDataWindow);
                ShowDataWindow(true);
            }
            else
                ShowDataWindow(false);
            // In side-by-side reporting mode, the dictation remote and the playback speed control
            // are hidden.
            if (ReportingModeHelper.IsSideBySideReportingAvailableForUser())
            {
                   this.remoteControl1.Visible = false;
                   playBackSpeed1.Visible = false;
            }
            else
            {
                this.remoteControl1.Visible = true;
                playBackSpeed1.Visible = true;
            }
            // Fixing Panel2 means that when the container is resized, the change goes to the tab
            // pane and the data window keeps its height.
            splitContainer2.FixedPanel = FixedPanel.Panel2;
        }

        private void tabsShowHide()
        {
            List<TabPage> tabsToRemoved = new List<TabPage>();
            foreach (TabPage tbp in this.TabAnswer.TabPages)
            {
                AuthLevelEnum res = AuthorizationManager.GetAuthLevel(tbp.AccessibleName, UserContext.getInstance().userPersonKey);
                if (res == AuthLevelEnum.Deny)
                    tabsToRemoved.Add(tbp);
            }

            foreach (TabPage tabp in tabsToRemoved)
            {
                TabAnswer.TabPages.Remove(tabp);
            }
        }

        #region UED

        /// <summary>
        /// Reaches three levels down: group box, then its panel, then the hosted control, then that
        /// control's first child. If the child is a CachableDWContainer, it is suspended while the
        /// group is collapsed and resumed when the group is expanded; any other child is left
        /// alone.
        /// </summary>
        private void uegbDatawindow_ExpandedStateChanged(object sender, EventArgs e)
        {
            if (uegbDatawindow.Controls.Count > 0 && uegbDatawindow.Controls[0].Controls.Count > 0 && uegbDatawindow.Controls[0].Controls[0].Controls.Count > 0)
            {
                CachableDWContainer cdwc = uegbDatawindow.Controls[0].Controls[0].Controls[0] as CachableDWContainer;
                if (cdwc != null)
                {
                    if (uegbDatawindow.Expanded)
                    {
                        cdwc.Suspend = false;
                    }
                    else
                    {
                        cdwc.Suspend = true;
                    }
                }
            }
        }
        #endregion
        #endregion

        #region IComponents Members

        public IContainer Components
        {
            get { return this.components; }
        }

        #endregion

        /// <summary>
        /// Decides whether to keep a new splitter distance. After a resize that was not caused by a
        /// drag, the flags are cleared and the distance is kept. After a drag,
        /// isSplitterMovedByTheUser is cleared and the distance is kept without being saved. Any
        /// other move that differs from the saved preference is undone; for example, a move to 320
        /// with 310 saved resets the splitter to 310, with this handler detached so the reset does
        /// not re-enter it.
        /// </summary>
        private void splitContainer2_SplitterMoved(Object sender, SplitterEventArgs e)
        {
            SavingLayoutLogger.Debug("splitContainer2_SplitterMoved start.");

            try
            {
                if (this.isResizing == true && this.isSplitterMovedByTheUser == false)
                {
                    this.isResizing = false;
                    this.isSplitterMovedByTheUser = false;
                    SavingLayoutLogger.Debug("isResizing was true, therefore isResizing = false and return.");
                    SavingLayoutLogger.Debug("splitContainer2_SplitterMoved end.");
                    return;
                }

                //this changes the layout when it its not a user moved event
                if (this.isSplitterMovedByTheUser == false && splitContainer2.SplitterDistance != UserPreferenceContainer.getInstance().ReportingHelperDWSplitter)
                {
                    SavingLayoutLogger.Debug("isSplitterMovedByTheUser == false, and the splitter distance is different from user pref  saved distance");

                    splitContainer2.SplitterMoved -= new SplitterEventHandler(splitContainer2_SplitterMoved);

                    splitContainer2.SplitterDistance = UserPreferenceContainer.getInstance().ReportingHelperDWSplitter;

                    splitContainer2.SplitterMoved += new SplitterEventHandler(splitContainer2_SplitterMoved);

                }
                else
                {
                    if (this.isSplitterMovedByTheUser == true)
                    {
                        this.isSplitterMovedByTheUser = false;
                    }
                }

            }
            catch (Exception exception)
            {
                SavingLayoutLogger.Error(String.Format("splitContainer2_SplitterMoved failed - message: {0}", exception.Message));
                SavingLayoutLogger.Error(String.Format("splitContainer2_SplitterMoved failed - Stack Trace: {0}", exception.StackTrace));
            }
            SavingLayoutLogger.Debug("splitContainer2_SplitterMoved end.");
        }

        /// <summary>
        /// Marks a resize so that the next SplitterMoved accepts the new distance once.
        /// </summary>
        private void splitContainer2_SizeChanged(Object sender, EventArgs e)
        {
            SavingLayoutLogger.Debug("splitContainer2_SizeChanged start.");

            this.isResizing = true;

            SavingLayoutLogger.Debug("splitContainer2_SizeChanged end.");
        }

        /// <summary>
        /// Raised while the user drags the splitter. The flag it sets tells the following
        /// SplitterMoved to keep the new position.
        /// </summary>
        private void splitContainer2_SplitterMoving(Object sender, SplitterCancelEventArgs e)
        {
            SavingLayoutLogger.Debug("splitContainer2_SplitterMoving start.");

            try
            {
                if (this.isSplitterMovedByTheUser == false)
                {
                    this.isSplitterMovedByTheUser = true;
                }
            }
            catch (Exception exception)
            {
                SavingLayoutLogger.Error(String.Format("splitContainer2_SplitterMoved failed - message: {0}", exception.Message));
                SavingLayoutLogger.Error(String.Format("splitContainer2_SplitterMoved failed - Stack Trace: {0}", exception.StackTrace));
            }
            SavingLayoutLogger.Debug("splitContainer2_SplitterMoving end.");
        }

        /// <summary>
        /// Applies the playback speed preference whenever the panel becomes visible, using the same
        /// thread marshalling as the other Show methods.
        /// </summary>
        private void ReportingHelper_VisibleChanged(object sender, EventArgs e)
        {
            // Initially the ReportingHelper was invisible(by login) and then becomes visible.
            // It has been shown, that`s why ti has to be handled now
            if (this.Visible)
            {
                 this.ShowPlaybackSpeedControl(UserPreferenceContainer.getInstance().ShowPlaybackSpeedAndTone);
            }
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds the control tree. The reporting groups dock Top in the order sections, AutoText,
        /// standard answers, templates, and all four share uExpandedStateChanged. The bottom strip,
        /// from the top down, holds the remote, the playback speed control and the volume bar, with
        /// the split container filling the rest. The AccessibleName values are the authorization
        /// keys queried elsewhere in this class.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
            this.remoteControl1 = new Velneto.RISr2.DictationControl.SoundRecorderRemote();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.ultraExpandableGroupBox1 = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.ultraExpandableGroupBoxPanel9 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.ultraExpandableGroupBoxPanel3 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.ultraExpandableGroupBoxPanel2 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.sa2 = new SA();
            this.ultraExpandableGroupBoxPanel7 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.listBox2 = new System.Windows.Forms.ListBox();
            this.checkBox2 = new System.Windows.Forms.CheckBox();
            this.splitContainer2 = new System.Windows.Forms.SplitContainer();
            this.TabAnswer = new System.Windows.Forms.TabControl();
            this.tabPageDecisionTree = new System.Windows.Forms.TabPage();
            this.decisionTree1 = new r2ReportingController.Controls.DecisionTree();
            this.tabPageAutoText = new System.Windows.Forms.TabPage();
            this.ultraExpandableGroupBox2 = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.ultraExpandableGroupBoxPanel8 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.rptTemplateSelect1 = new r2ReportingController.Controls.RPTTemplateSelect();
            this.ultraExpandableGroupBox4 = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.ultraExpandableGroupBoxPanel4 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.sa1 = new SA();
            this.ultraExpandableGroupBox3 = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.ultraExpandableGroupBoxPanel5 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.at1 = new AT();
            this.ultraExpandableGroupBox5 = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.ultraExpandableGroupBoxPanel6 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.rptSections1 = new RPTSections();
            this.tabPageCommands = new System.Windows.Forms.TabPage();
            this.SMGrammarControl = new Velneto.RISr2.r2SmControl.GrammarForm();
            this.uegbDatawindow = new Infragistics.Win.Misc.UltraExpandableGroupBox();
            this.uegbpanelDataWindow = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.ultraExpandableGroupBoxPanel1 = new Infragistics.Win.Misc.UltraExpandableGroupBoxPanel();
            this.playBackSpeed1 = new r2ReportingController.Controls.PlayBackSpeed();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupBox1)).BeginInit();
            this.ultraExpandableGroupBox1.SuspendLayout();
            this.ultraExpandableGroupBoxPanel2.SuspendLayout();
            this.ultraExpandableGroupBoxPanel7.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).BeginInit();
            this.splitContainer2.Panel1.SuspendLayout();
            this.splitContainer2.Panel2.SuspendLayout();
            this.splitContainer2.SuspendLayout();
            this.TabAnswer.SuspendLayout();
            this.tabPageDecisionTree.SuspendLayout();
            this.tabPageAutoText.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupBox2)).BeginInit();
            this.ultraExpandableGroupBox2.SuspendLayout();
            this.ultraExpandableGroupBoxPanel8.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupBox4)).BeginInit();
            this.ultraExpandableGroupBox4.SuspendLayout();
            this.ultraExpandableGroupBoxPanel4.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupBox3)).BeginInit();
            this.ultraExpandableGroupBox3.SuspendLayout();
            this.ultraExpandableGroupBoxPanel5.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupBox5)).BeginInit();
            this.ultraExpandableGroupBox5.SuspendLayout();
            this.ultraExpandableGroupBoxPanel6.SuspendLayout();
            this.tabPageCommands.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uegbDatawindow)).BeginInit();
            this.uegbDatawindow.SuspendLayout();
            this.SuspendLayout();
            // 
            // remoteControl1
            // 
            this.remoteControl1.AccessibleName = "UI.PPS.ReportingHelper.SoundRecorder.OpenForm";
            this.remoteControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.remoteControl1.BackColor = System.Drawing.Color.Transparent;
            this.remoteControl1.DictationControl = null;
            this.remoteControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.remoteControl1.Location = new System.Drawing.Point(0, 573);
            this.remoteControl1.Name = "remoteControl1";
            this.remoteControl1.Size = new System.Drawing.Size(300, 33);
            this.remoteControl1.TabIndex = 103;
            // 
            // pictureBox1
            // 
            this.pictureBox1.BackColor = System.Drawing.Color.Black;
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pictureBox1.ImeMode = System.Windows.Forms.ImeMode.NoControl;
            this.pictureBox1.Location = new System.Drawing.Point(0, 653);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(300, 8);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pictureBox1.TabIndex = 29;
            this.pictureBox1.TabStop = false;
            // 
            // ultraExpandableGroupBox1
            // 
            this.ultraExpandableGroupBox1.Controls.Add(this.ultraExpandableGroupBoxPanel9);
            this.ultraExpandableGroupBox1.ExpandedSize = new System.Drawing.Size(0, 0);
            this.ultraExpandableGroupBox1.Location = new System.Drawing.Point(0, 0);
            this.ultraExpandableGroupBox1.Name = "ultraExpandableGroupBox1";
            this.ultraExpandableGroupBox1.Size = new System.Drawing.Size(200, 185);
            this.ultraExpandableGroupBox1.TabIndex = 0;
            this.ultraExpandableGroupBox1.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.ultraExpandableGroupBox1.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
            // 
            // ultraExpandableGroupBoxPanel9
            // 
            this.ultraExpandableGroupBoxPanel9.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraExpandableGroupBoxPanel9.Location = new System.Drawing.Point(3, 18);
            this.ultraExpandableGroupBoxPanel9.Name = "ultraExpandableGroupBoxPanel9";
            this.ultraExpandableGroupBoxPanel9.Size = new System.Drawing.Size(194, 164);
            this.ultraExpandableGroupBoxPanel9.TabIndex = 0;
            // 
            // ultraExpandableGroupBoxPanel3
            // 
            this.ultraExpandableGroupBoxPanel3.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraExpandableGroupBoxPanel3.Location = new System.Drawing.Point(3, 17);
            this.ultraExpandableGroupBoxPanel3.Name = "ultraExpandableGroupBoxPanel3";
            this.ultraExpandableGroupBoxPanel3.Size = new System.Drawing.Size(194, 165);
            this.ultraExpandableGroupBoxPanel3.TabIndex = 0;
            // 
            // ultraExpandableGroupBoxPanel2
            // 
            this.ultraExpandableGroupBoxPanel2.Controls.Add(this.sa2);
            this.ultraExpandableGroupBoxPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraExpandableGroupBoxPanel2.Location = new System.Drawing.Point(2, 36);
            this.ultraExpandableGroupBoxPanel2.Name = "ultraExpandableGroupBoxPanel2";
            this.ultraExpandableGroupBoxPanel2.Size = new System.Drawing.Size(266, 65);
            this.ultraExpandableGroupBoxPanel2.TabIndex = 0;
            // 
            // sa2
            // 
            this.sa2.AccessibleName = "UI";
            this.sa2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sa2.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sa2.Location = new System.Drawing.Point(0, 0);
            this.sa2.Name = "sa2";
            this.sa2.Size = new System.Drawing.Size(266, 65);
            this.sa2.TabIndex = 0;
            // 
            // ultraExpandableGroupBoxPanel7
            // 
            this.ultraExpandableGroupBoxPanel7.Controls.Add(this.listBox2);
            this.ultraExpandableGroupBoxPanel7.Controls.Add(this.checkBox2);
            this.ultraExpandableGroupBoxPanel7.Location = new System.Drawing.Point(-10000, -10000);
            this.ultraExpandableGroupBoxPanel7.Name = "ultraExpandableGroupBoxPanel7";
            this.ultraExpandableGroupBoxPanel7.Size = new System.Drawing.Size(280, 51);
            this.ultraExpandableGroupBoxPanel7.TabIndex = 0;
            this.ultraExpandableGroupBoxPanel7.Visible = false;
            // 
            // listBox2
            // 
            this.listBox2.BackColor = System.Drawing.Color.SkyBlue;
            this.listBox2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.listBox2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBox2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.listBox2.ForeColor = System.Drawing.Color.White;
            this.listBox2.HorizontalScrollbar = true;
            this.listBox2.IntegralHeight = false;
            this.listBox2.ItemHeight = 15;
            this.listBox2.Location = new System.Drawing.Point(0, 17);
            this.listBox2.Name = "listBox2";
            this.listBox2.Size = new System.Drawing.Size(280, 34);
            this.listBox2.TabIndex = 10;
            // 
            // checkBox2
            // 
            this.checkBox2.AutoSize = true;
            this.checkBox2.BackColor = System.Drawing.Color.Transparent;
            this.checkBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.checkBox2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.checkBox2.ForeColor = System.Drawing.Color.Black;
            this.checkBox2.Location = new System.Drawing.Point(0, 0);
            this.checkBox2.Name = "checkBox2";
            this.checkBox2.Size = new System.Drawing.Size(280, 17);
            this.checkBox2.TabIndex = 9;
            this.checkBox2.Text = "Enabled";
            this.checkBox2.UseVisualStyleBackColor = false;
            // 
            // splitContainer2
            // 
            this.splitContainer2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer2.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer2.Location = new System.Drawing.Point(0, 0);
            this.splitContainer2.Name = "splitContainer2";
            this.splitContainer2.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer2.Panel1
            // 
            this.splitContainer2.Panel1.Controls.Add(this.TabAnswer);
            this.splitContainer2.Panel1.SizeChanged += new System.EventHandler(this.Panel1_SizeChanged);
            // 
            // splitContainer2.Panel2
            // 
            this.splitContainer2.Panel2.Controls.Add(this.uegbDatawindow);
            this.splitContainer2.Size = new System.Drawing.Size(300, 573);
            this.splitContainer2.SplitterDistance = 310;
            this.splitContainer2.SplitterWidth = 8;
            this.splitContainer2.TabIndex = 104;
            // 
            // TabAnswer
            // 
            this.TabAnswer.AllowDrop = true;
            this.TabAnswer.Controls.Add(this.tabPageDecisionTree);
            this.TabAnswer.Controls.Add(this.tabPageAutoText);
            this.TabAnswer.Controls.Add(this.tabPageCommands);
            this.TabAnswer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.TabAnswer.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.TabAnswer.Location = new System.Drawing.Point(0, 0);
            this.TabAnswer.Name = "TabAnswer";
            this.TabAnswer.SelectedIndex = 0;
            this.TabAnswer.Size = new System.Drawing.Size(300, 310);
            this.TabAnswer.TabIndex = 103;
            this.TabAnswer.Selected += new System.Windows.Forms.TabControlEventHandler(this.TabAnswer_Selected);
            // 
            // tabPageDecisionTree
            // 
            this.tabPageDecisionTree.AccessibleName = "UI.PPS.ReportingHelper.DecisionReporting.OpenForm";
            this.tabPageDecisionTree.Controls.Add(this.decisionTree1);
            this.tabPageDecisionTree.Location = new System.Drawing.Point(4, 23);
            this.tabPageDecisionTree.Name = "tabPageDecisionTree";
            this.tabPageDecisionTree.Size = new System.Drawing.Size(292, 283);
            this.tabPageDecisionTree.TabIndex = 3;
            this.tabPageDecisionTree.Text = "Decision Reporting";
            this.tabPageDecisionTree.UseVisualStyleBackColor = true;
            // 
            // decisionTree1
            // 
            this.decisionTree1.AccessibleName = "UI";
            this.decisionTree1.AutoScroll = true;
            this.decisionTree1.BackColor = System.Drawing.Color.Transparent;
            this.decisionTree1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.decisionTree1.Location = new System.Drawing.Point(0, 0);
            this.decisionTree1.Name = "decisionTree1";
            this.decisionTree1.Size = new System.Drawing.Size(252, 335);
            this.decisionTree1.TabIndex = 0;
            // 
            // tabPageAutoText
            // 
            this.tabPageAutoText.AccessibleName = "UI.PPS.ReportingHelper.Reporting.OpenForm";
            this.tabPageAutoText.AutoScroll = true;
            this.tabPageAutoText.Controls.Add(this.ultraExpandableGroupBox2);
            this.tabPageAutoText.Controls.Add(this.ultraExpandableGroupBox4);
            this.tabPageAutoText.Controls.Add(this.ultraExpandableGroupBox3);
            this.tabPageAutoText.Controls.Add(this.ultraExpandableGroupBox5);
            this.tabPageAutoText.Location = new System.Drawing.Point(4, 23);
            this.tabPageAutoText.Name = "tabPageAutoText";
            this.tabPageAutoText.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageAutoText.Size = new System.Drawing.Size(192, 73);
            this.tabPageAutoText.TabIndex = 1;
            this.tabPageAutoText.Text = "Reporting";
            this.tabPageAutoText.UseVisualStyleBackColor = true;
            // 
            // ultraExpandableGroupBox2
            // 
            this.ultraExpandableGroupBox2.AccessibleName = "UI.PPS.ReportingHelper.Reporting.ReportingSelections.OpenForm";
            this.ultraExpandableGroupBox2.Controls.Add(this.ultraExpandableGroupBoxPanel8);
            this.ultraExpandableGroupBox2.Dock = System.Windows.Forms.DockStyle.Top;
            this.ultraExpandableGroupBox2.ExpandedSize = new System.Drawing.Size(169, 100);
            this.ultraExpandableGroupBox2.ExpansionIndicator = Infragistics.Win.Misc.GroupBoxExpansionIndicator.Near;
            this.ultraExpandableGroupBox2.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ultraExpandableGroupBox2.Location = new System.Drawing.Point(3, 363);
            this.ultraExpandableGroupBox2.Margin = new System.Windows.Forms.Padding(0);
            this.ultraExpandableGroupBox2.Name = "ultraExpandableGroupBox2";
            this.ultraExpandableGroupBox2.Size = new System.Drawing.Size(169, 100);
            this.ultraExpandableGroupBox2.TabIndex = 9;
            this.ultraExpandableGroupBox2.Text = "Templates";
            this.ultraExpandableGroupBox2.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.ultraExpandableGroupBox2.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
            this.ultraExpandableGroupBox2.ExpandedStateChanged += new System.EventHandler(this.uExpandedStateChanged);
            // 
            // ultraExpandableGroupBoxPanel8
            // 
            this.ultraExpandableGroupBoxPanel8.Controls.Add(this.rptTemplateSelect1);
            this.ultraExpandableGroupBoxPanel8.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraExpandableGroupBoxPanel8.Location = new System.Drawing.Point(3, 20);
            this.ultraExpandableGroupBoxPanel8.Name = "ultraExpandableGroupBoxPanel8";
            this.ultraExpandableGroupBoxPanel8.Size = new System.Drawing.Size(163, 77);
            this.ultraExpandableGroupBoxPanel8.TabIndex = 0;
            // 
            // rptTemplateSelect1
            // 
            this.rptTemplateSelect1.AccessibleName = "UI";
            this.rptTemplateSelect1.AutoScroll = true;
            this.rptTemplateSelect1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.rptTemplateSelect1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rptTemplateSelect1.Location = new System.Drawing.Point(0, 0);
            this.rptTemplateSelect1.Name = "rptTemplateSelect1";
            this.rptTemplateSelect1.Size = new System.Drawing.Size(163, 77);
            this.rptTemplateSelect1.TabIndex = 0;
            // 
            // ultraExpandableGroupBox4
            // 
            this.ultraExpandableGroupBox4.AccessibleName = "UI.PPS.ReportingHelper.Reporting.StandardAnswers.OpenForm";
            this.ultraExpandableGroupBox4.Controls.Add(this.ultraExpandableGroupBoxPanel4);
            this.ultraExpandableGroupBox4.Dock = System.Windows.Forms.DockStyle.Top;
            this.ultraExpandableGroupBox4.ExpandedSize = new System.Drawing.Size(169, 130);
            this.ultraExpandableGroupBox4.ExpansionIndicator = Infragistics.Win.Misc.GroupBoxExpansionIndicator.Near;
            this.ultraExpandableGroupBox4.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            appearance1.ImageVAlign = Infragistics.Win.VAlign.Bottom;
            this.ultraExpandableGroupBox4.HeaderCollapsedAppearance = appearance1;
            this.ultraExpandableGroupBox4.Location = new System.Drawing.Point(3, 233);
            this.ultraExpandableGroupBox4.Margin = new System.Windows.Forms.Padding(0);
            this.ultraExpandableGroupBox4.Name = "ultraExpandableGroupBox4";
            this.ultraExpandableGroupBox4.Size = new System.Drawing.Size(169, 130);
            this.ultraExpandableGroupBox4.TabIndex = 7;
            this.ultraExpandableGroupBox4.Text = "Standard Answers";
            this.ultraExpandableGroupBox4.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.ultraExpandableGroupBox4.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
            this.ultraExpandableGroupBox4.ExpandedStateChanged += new System.EventHandler(this.uExpandedStateChanged);
            // 
            // ultraExpandableGroupBoxPanel4
            // 
            this.ultraExpandableGroupBoxPanel4.AutoSize = true;
            this.ultraExpandableGroupBoxPanel4.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ultraExpandableGroupBoxPanel4.Controls.Add(this.sa1);
            this.ultraExpandableGroupBoxPanel4.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraExpandableGroupBoxPanel4.Location = new System.Drawing.Point(3, 20);
            this.ultraExpandableGroupBoxPanel4.Name = "ultraExpandableGroupBoxPanel4";
            this.ultraExpandableGroupBoxPanel4.Size = new System.Drawing.Size(163, 107);
            this.ultraExpandableGroupBoxPanel4.TabIndex = 0;
            // 
            // sa1
            // 
            this.sa1.AccessibleName = "UI";
            this.sa1.AutoScroll = true;
            this.sa1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.sa1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sa1.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.sa1.Location = new System.Drawing.Point(0, 0);
            this.sa1.Name = "sa1";
            this.sa1.Size = new System.Drawing.Size(163, 107);
            this.sa1.TabIndex = 0;
            // 
            // ultraExpandableGroupBox3
            // 
            this.ultraExpandableGroupBox3.AccessibleName = "UI.PPS.ReportingHelper.Reporting.AutoText.OpenForm";
            this.ultraExpandableGroupBox3.Controls.Add(this.ultraExpandableGroupBoxPanel5);
            this.ultraExpandableGroupBox3.Dock = System.Windows.Forms.DockStyle.Top;
            this.ultraExpandableGroupBox3.ExpandedSize = new System.Drawing.Size(169, 130);
            this.ultraExpandableGroupBox3.ExpansionIndicator = Infragistics.Win.Misc.GroupBoxExpansionIndicator.Near;
            this.ultraExpandableGroupBox3.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ultraExpandableGroupBox3.HeaderBorderStyle = Infragistics.Win.UIElementBorderStyle.None;
            this.ultraExpandableGroupBox3.Location = new System.Drawing.Point(3, 103);
            this.ultraExpandableGroupBox3.Margin = new System.Windows.Forms.Padding(0);
            this.ultraExpandableGroupBox3.Name = "ultraExpandableGroupBox3";
            this.ultraExpandableGroupBox3.Size = new System.Drawing.Size(169, 130);
            this.ultraExpandableGroupBox3.TabIndex = 6;
            this.ultraExpandableGroupBox3.Text = "AutoText";
            this.ultraExpandableGroupBox3.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.ultraExpandableGroupBox3.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
            this.ultraExpandableGroupBox3.ExpandedStateChanged += new System.EventHandler(this.uExpandedStateChanged);
            // 
            // ultraExpandableGroupBoxPanel5
            // 
            this.ultraExpandableGroupBoxPanel5.Controls.Add(this.at1);
            this.ultraExpandableGroupBoxPanel5.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraExpandableGroupBoxPanel5.Location = new System.Drawing.Point(3, 20);
            this.ultraExpandableGroupBoxPanel5.Name = "ultraExpandableGroupBoxPanel5";
            this.ultraExpandableGroupBoxPanel5.Size = new System.Drawing.Size(163, 107);
            this.ultraExpandableGroupBoxPanel5.TabIndex = 0;
            // 
            // at1
            // 
            this.at1.AccessibleName = "UI";
            this.at1.AutoScroll = true;
            this.at1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.at1.Location = new System.Drawing.Point(0, 0);
            this.at1.Name = "at1";
            this.at1.Size = new System.Drawing.Size(163, 107);
            this.at1.TabIndex = 0;
            // 
            // ultraExpandableGroupBox5
            // 
            this.ultraExpandableGroupBox5.AccessibleName = "UI.PPS.ReportingHelper.Reporting.ReportingSelections.OpenForm";
            this.ultraExpandableGroupBox5.Controls.Add(this.ultraExpandableGroupBoxPanel6);
            this.ultraExpandableGroupBox5.Dock = System.Windows.Forms.DockStyle.Top;
            this.ultraExpandableGroupBox5.ExpandedSize = new System.Drawing.Size(169, 100);
            this.ultraExpandableGroupBox5.ExpansionIndicator = Infragistics.Win.Misc.GroupBoxExpansionIndicator.Near;
            this.ultraExpandableGroupBox5.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.ultraExpandableGroupBox5.Location = new System.Drawing.Point(3, 3);
            this.ultraExpandableGroupBox5.Margin = new System.Windows.Forms.Padding(0);
            this.ultraExpandableGroupBox5.Name = "ultraExpandableGroupBox5";
            this.ultraExpandableGroupBox5.Size = new System.Drawing.Size(169, 100);
            this.ultraExpandableGroupBox5.TabIndex = 8;
            this.ultraExpandableGroupBox5.Text = "Reporting Sections";
            this.ultraExpandableGroupBox5.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.ultraExpandableGroupBox5.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
            this.ultraExpandableGroupBox5.ExpandedStateChanged += new System.EventHandler(this.uExpandedStateChanged);
            // 
            // ultraExpandableGroupBoxPanel6
            // 
            this.ultraExpandableGroupBoxPanel6.Controls.Add(this.rptSections1);
            this.ultraExpandableGroupBoxPanel6.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraExpandableGroupBoxPanel6.Location = new System.Drawing.Point(3, 20);
            this.ultraExpandableGroupBoxPanel6.Name = "ultraExpandableGroupBoxPanel6";
            this.ultraExpandableGroupBoxPanel6.Size = new System.Drawing.Size(163, 77);
            this.ultraExpandableGroupBoxPanel6.TabIndex = 0;
            // 
            // rptSections1
            // 
            this.rptSections1.AccessibleName = "UI";
            this.rptSections1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rptSections1.Location = new System.Drawing.Point(0, 0);
            this.rptSections1.Name = "rptSections1";
            this.rptSections1.Size = new System.Drawing.Size(163, 77);
            this.rptSections1.TabIndex = 1;
            // 
            // tabPageCommands
            // 
            this.tabPageCommands.AccessibleName = "UI.PPS.ReportingHelper.VoiceCommands.OpenForm";
            this.tabPageCommands.Controls.Add(this.SMGrammarControl);
            this.tabPageCommands.Location = new System.Drawing.Point(4, 23);
            this.tabPageCommands.Name = "tabPageCommands";
            this.tabPageCommands.Padding = new System.Windows.Forms.Padding(3);
            this.tabPageCommands.Size = new System.Drawing.Size(192, 73);
            this.tabPageCommands.TabIndex = 0;
            this.tabPageCommands.Text = "Voice Commands";
            this.tabPageCommands.UseVisualStyleBackColor = true;
            // 
            // SMGrammarControl
            // 
            this.SMGrammarControl.AutoScroll = true;
            this.SMGrammarControl.AutoSize = true;
            this.SMGrammarControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.SMGrammarControl.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SMGrammarControl.Location = new System.Drawing.Point(3, 3);
            this.SMGrammarControl.Name = "SMGrammarControl";
            this.SMGrammarControl.ShowCheckBoxes = false;
            this.SMGrammarControl.Size = new System.Drawing.Size(186, 67);
            this.SMGrammarControl.TabIndex = 1;
            this.SMGrammarControl.TreeFont = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.SMGrammarControl.Visible = false;
            this.SMGrammarControl.VisibleChanged += new System.EventHandler(this.SMGrammarControl_VisibleChanged);
            // 
            // uegbDatawindow
            // 
            this.uegbDatawindow.AccessibleName = "UI.PPS.ReportingHelper.DataWindow.OpenForm";
            this.uegbDatawindow.Controls.Add(this.uegbpanelDataWindow);
            this.uegbDatawindow.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uegbDatawindow.Expanded = false;
            this.uegbDatawindow.ExpandedSize = new System.Drawing.Size(300, 203);
            this.uegbDatawindow.ExpansionIndicator = Infragistics.Win.Misc.GroupBoxExpansionIndicator.Near;
            this.uegbDatawindow.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.uegbDatawindow.Location = new System.Drawing.Point(0, 0);
            this.uegbDatawindow.Name = "uegbDatawindow";
            this.uegbDatawindow.Size = new System.Drawing.Size(300, 26);
            this.uegbDatawindow.TabIndex = 4;
            this.uegbDatawindow.Text = "DataWindow";
            this.uegbDatawindow.UseOsThemes = Infragistics.Win.DefaultableBoolean.False;
            this.uegbDatawindow.ViewStyle = Infragistics.Win.Misc.GroupBoxViewStyle.Office2003;
            this.uegbDatawindow.ExpandedStateChanged += new System.EventHandler(this.uegbDatawindow_ExpandedStateChanged);
            // 
            // uegbpanelDataWindow
            // 
            this.uegbpanelDataWindow.Location = new System.Drawing.Point(-10000, -10000);
            this.uegbpanelDataWindow.Name = "uegbpanelDataWindow";
            this.uegbpanelDataWindow.Size = new System.Drawing.Size(254, 180);
            this.uegbpanelDataWindow.TabIndex = 0;
            this.uegbpanelDataWindow.Visible = false;
            // 
            // ultraExpandableGroupBoxPanel1
            // 
            this.ultraExpandableGroupBoxPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ultraExpandableGroupBoxPanel1.Location = new System.Drawing.Point(3, 20);
            this.ultraExpandableGroupBoxPanel1.Name = "ultraExpandableGroupBoxPanel1";
            this.ultraExpandableGroupBoxPanel1.Size = new System.Drawing.Size(593, 153);
            this.ultraExpandableGroupBoxPanel1.TabIndex = 0;
            // 
            // playBackSpeed1
            // 
            this.playBackSpeed1.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.playBackSpeed1.Location = new System.Drawing.Point(0, 606);
            this.playBackSpeed1.MaximumSize = new System.Drawing.Size(9000, 47);
            this.playBackSpeed1.MinimumSize = new System.Drawing.Size(0, 47);
            this.playBackSpeed1.Name = "playBackSpeed1";
            this.playBackSpeed1.Size = new System.Drawing.Size(300, 47);
            this.playBackSpeed1.TabIndex = 105;
            // 
            // ReportingHelper
            // 
            this.AccessibleName = "UI.PPS.ReportingHelper.OpenForm";
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.splitContainer2);
            this.Controls.Add(this.remoteControl1);
            this.Controls.Add(this.playBackSpeed1);
            this.Controls.Add(this.pictureBox1);
            this.MinimumSize = new System.Drawing.Size(260, 0);
            this.Name = "ReportingHelper";
            this.Size = new System.Drawing.Size(300, 661);
            this.Load += new System.EventHandler(this.ReportingHelper_Load);
            this.VisibleChanged += new System.EventHandler(this.ReportingHelper_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupBox1)).EndInit();
            this.ultraExpandableGroupBox1.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel2.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel7.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel7.PerformLayout();
            this.splitContainer2.Panel1.ResumeLayout(false);
            this.splitContainer2.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer2)).EndInit();
            this.splitContainer2.ResumeLayout(false);
            this.TabAnswer.ResumeLayout(false);
            this.tabPageDecisionTree.ResumeLayout(false);
            this.tabPageAutoText.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupBox2)).EndInit();
            this.ultraExpandableGroupBox2.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel8.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupBox4)).EndInit();
            this.ultraExpandableGroupBox4.ResumeLayout(false);
            this.ultraExpandableGroupBox4.PerformLayout();
            this.ultraExpandableGroupBoxPanel4.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupBox3)).EndInit();
            this.ultraExpandableGroupBox3.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel5.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.ultraExpandableGroupBox5)).EndInit();
            this.ultraExpandableGroupBox5.ResumeLayout(false);
            this.ultraExpandableGroupBoxPanel6.ResumeLayout(false);
            this.tabPageCommands.ResumeLayout(false);
            this.tabPageCommands.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.uegbDatawindow)).EndInit();
            this.uegbDatawindow.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
