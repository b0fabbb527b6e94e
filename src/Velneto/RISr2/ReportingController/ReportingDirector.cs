/*
 * Coordinates dictation and speech-recognition reporting through one shared UserControl instance,
 * obtained from getInstance. InitializeReportingControl sets up the peripheral control and a
 * static SoundRecorder. InitializeReport then picks the recording back end for a ReportingMode,
 * and SetActiveDocument binds each report's recorder, document system and helper panels. Setting
 * properties push their values to the speech engine (mSpeechMagic), the current recorder and the
 * peripheral through UpdateUserEditMode, which only flags them as pending until reporting is
 * initialized. Events from the peripheral, the engine and the recording systems are registered in
 * subscribeToEvents and relayed through this class's static events. At save time, recognition data
 * and the serialized document map are gathered into the DataSetContainer.
 */
#pragma warning disable 1591

using System;
using System.Data;
using System.ComponentModel;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;

using Velneto.RISr2.Configuration;
using Velneto.RISr2.Peripherals;
using Velneto.RISr2.DictationControl;
using Velneto.RISr2.r2SmControl;
using Velneto.RISr2.mciRecodingSystem;
using Velneto.RISr2.Datastore;
using AUTO_TEXTRow = Velneto.RISr2.Datastore.WebReference.AutoText.AUTO_TEXTRow;
using Velneto.RISr2.PhilipsRecodingSystem;
using Velneto.RISr2.Datastore.WebReference;
using Velneto.RISr2.Logging;
using Velneto.RISr2.r2Common.Utils;
using r2Common.Fields;
using Velneto.RISr2.r2Common.Word;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.r2Common.ControlIntercept;
using Velneto.RISr2.Lib;
using Velneto.RISr2.Lib.util;
using Velneto.RISr2.r2Common.Event_Handlers.EventHandlers;
using Velneto.RISr2.r2Lib.util;
using Velneto.RISr2.UI.Main_Components.DataWindowViewers;
using Velneto.RISr2.DataWindow.DataWindowBase;
using WordProxyInf;

#pragma warning disable 0169

namespace Velneto.RISr2.ReportingController
{
	/// <summary>
	/// Summary description for ReportingController.
	/// </summary>
	public class ReportingDirector : System.Windows.Forms.UserControl, IComponents
	{
		#region Private Members

		/// <summary>
		/// Repeats worklist scroll keys while a wind button is held in worklist mode.
		/// SetWorklistMode(true) creates it, and DoFFPressed or DoRWPressed start it.
		/// </summary>
		private System.Timers.Timer mTimerSrollWorklist;
		/// <summary>
		/// Sets the direction for TimerScrollWorklist_Tick: true sends {DOWN}, false sends {UP}.
		/// The fast-forward and rewind press handlers set it before starting the timer.
		/// </summary>
		private bool mScrollWorklistFF = true;
		/// <summary>
		/// When true, the wind and play button handlers also drive the worklist (scrolling,
		/// DiagnoseEvent) besides raising their own events.
		/// </summary>
		private bool mWorkListMode = false;

		/// <summary>
		/// Gate for UpdateUserEditMode, set by InitializeReport and InitRecognizers. While it is
		/// false, setting changes are only flagged in mPendingUpdateUserEditMode.
		/// </summary>
		private bool mReportingInitialized = false;

		private string mSyncServerName;
		private string mSyncServerPort;
		private string mTemplateFile;
		private string mTemplatePath;
		private string mTempStoragePath = "";

		/// <summary>
		/// Registered reporting files keyed by alias (see RegisterNewReportingFile).
		/// SetActiveDocument picks mReportingFile from here and Close removes entries. Every
		/// InitializeReportingControl call recreates it empty.
		/// </summary>
		private Dictionary<string, ReportingFile> mReportingFiles;
		/// <summary>
		/// File of the report currently active. It is null until SetActiveDocument finds a
		/// registered alias, and Close resets it to null.
		/// </summary>
		private ReportingFile mReportingFile;
		private ArrayList mAvailableFunctions;
		private PeripheralControl mPeripheralControl;
		private speechMagicInterface mSpeechMagic;
		/// <summary>
		/// The active back end. Besides InitializeReport, it is changed by ProvideRecordingSystem,
		/// ChangeRecognizer(string) and Close.
		/// </summary>
		private ReportingMode mRecordingMode;
		/// <summary>
		/// Recorder for the active document. It falls back to mStaticSoundRecorder when
		/// InitializeReport runs or Close ends the active report.
		/// </summary>
		private SoundRecorder mCurrentSoundRecorder;
		private IReportingSystem mReportingSystem;
		private mciRecordingSystem mMCIRecorder;
		private PhilipsRecordingSystem mPhilipsRecorder;
		private GrammarForm mGrammarForm;
		private decimal mPersonKey;
		private decimal mReportKey;
		/// <summary>
		/// Set by SpeechMagicFinalization so the next GatherSpeechReportingFilesForSave skips
		/// reading the .srr file. SetActiveDocument and the end of each gather clear it.
		/// </summary>
		private bool mIsFinalizing = false;

		private int mAlias = 0;

		//speechMagic
		private bool mSyncNewUser = true;
		private bool mSyncAuto = true;
		private bool mSyncAutoOnSwitchUser = true;
		private bool mSyncOnline = true;
		private bool mSyncRequired = false;
		private bool mAutoStartAudioWizard = true;

		private bool mDocumentProtection = false;
		private string mDocumentPassword = "abc123";

		private bool mKeyboardBlockingEnabled = false;

		private bool mAutoPunctuation = false;
		private int mAutoBackspaceIntreval = 0;
		private int mDoubleClickSpeed = 0;
		private bool mConfirmRecord = false;
		private bool mDoubleClickSeeks = true;

		private bool mStopOnRecReleased = true;
		private bool mStopOnPlayReleased = true;

		private string mLeftPedalFunction = "";
		private string mRightPedalFunction = "";
		private string mTopPedalFunction = "";

		private bool mDCStopOnRecReleased = false;
		private bool mDCStopOnPlayReleased = false;
		private bool mDCShowTrackBar = true;
		private bool mDCAllowRecording = true;
		private bool mDCResumePlayOnSeek = true;

		private bool mAcousticFeedback = true;

		/// <summary>
		/// Fallback edit mode used when no engine exists; the EditMode getter prefers the engine's
		/// own mode when there is one.
		/// </summary>
		private UserMode mEditMode = UserMode.Correction;

		/// <summary>
		/// Default recorder used before any document is active. DisconnectPeripheralControl points
		/// the peripheral's dictation interface back to it.
		/// </summary>
		private SoundRecorder mStaticSoundRecorder = new SoundRecorder(null);
		/// <summary>
		/// Set when UpdateUserEditMode runs before initialization, so InitRecognizers can apply the
		/// settings once recognizers are up.
		/// </summary>
		private bool mPendingUpdateUserEditMode = false;

		private Dictionary<decimal, string> mPPSKeyToCachedReportingFileName;

		private System.ComponentModel.IContainer components = null;

		#endregion

		#region Public Members
		public Dictionary<decimal, string> MPPSKeyToCachedReportingFileName { get { return mPPSKeyToCachedReportingFileName; } set { mPPSKeyToCachedReportingFileName = value; } }
		public string Alias
		{
			get { return mAlias.ToString(); }
		}

		public ReportingMode reportingMode
		{
			get { return mRecordingMode; }
			set { mRecordingMode = value; }
		}
		/// <summary>
		/// The getter reads the engine's mode when an engine exists, so a mode changed inside the
		/// engine is reported even if mEditMode differs. Other engine values fall back to
		/// mEditMode. The setter stores the value, mirrors it to the engine, then runs
		/// UpdateUserEditMode to refresh the recorder permissions.
		/// </summary>
		public UserMode EditMode
		{
			get
			{
				if(mSpeechMagic != null)
				{
					if(mSpeechMagic.EditMode == EditModeType.Author)
					{
						return UserMode.Author;
					}
					else if (mSpeechMagic.EditMode == EditModeType.Correction)
					{
						return UserMode.Correction;
					}
				}
				return mEditMode;
			}
			set
			{
				mEditMode = value;
				if(mSpeechMagic != null)
				{
					if(value == UserMode.Author)
					{
						mSpeechMagic.EditMode = EditModeType.Author;
					}

					if(value == UserMode.Correction)
					{
						mSpeechMagic.EditMode = EditModeType.Correction;
					}
				}
				UpdateUserEditMode(value);
			}
		}
		public string TemplateFile
		{
			get{return mTemplateFile;}
			set{mTemplateFile = value;}
		}
		public string TemplatePath
		{
			get{return mTemplatePath;}
			set{mTemplatePath = value;}
		}

		public string TempStoragePath
		{
			get { return mTempStoragePath; }
			set { mTempStoragePath = value; }
		}

		public bool ReportingInitialized
		{
			get { return mReportingInitialized; }
		}

		public GrammarForm GrammarForm
		{
			get { return mGrammarForm; }
		}

		/// <summary>
		/// Setter: in PHILIPS_SPEECH mode with an engine, a different system first stops the
		/// engine's recording, then the engine is handed the new system. The field is updated in
		/// every mode, and the elapsed time is logged even when an exception escapes.
		/// </summary>
		public IReportingSystem ReportingSystem
		{
			get
			{
				return mReportingSystem;
			}
			set
			{
                PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " ReportingDirector ReportingSystem started");

                var sw = new Stopwatch();
                sw.Start();
                try
                {
                    if (mRecordingMode == ReportingMode.PHILIPS_SPEECH)
                    {
                        if (mSpeechMagic != null)
                        {
                            if (mReportingSystem != value)
                                mSpeechMagic.stop("");// stop recording when we change documents
                            mSpeechMagic.ReportingSystem = value;
                        }
                    }

                    mReportingSystem = value;
                }
                finally
                {
                    PerformanceLogger.Log("CD - PerformanceLog",
                        "Thread ID: " + Thread.CurrentThread.ManagedThreadId +
                        " ReportingDirector ReportingSystem finished and took: " + sw.ElapsedMilliseconds);

                    sw.Stop();
                    sw = null;
                }
			}
		}
		#region Mic activate/deactivate Method

		/// <summary>
		/// Handler for the engine's trainer-end and lexicon-manager-end events, subscribed in
		/// InitializeReport, so the peripheral is reactivated when those tools close.
		/// </summary>
		private void ActivateMic(object sender, EventArgs e)
		{
			mPeripheralControl.activate();
		}

		#endregion Mic activate/deactivate Method
		#region SpeechMagic

		/// <summary>
		/// Returns 0 and ignores writes when no engine exists.
		/// </summary>
		public int AudioWarningThreshold
		{
			get
			{
				if(mSpeechMagic != null)
				{
					return mSpeechMagic.mAudioWarningThreshold;
				}
				return 0;
			}
			set
			{
				if(mSpeechMagic != null)
				{
					mSpeechMagic.mAudioWarningThreshold = value;
				}
			}
		}
		public ArrayList AvailableFunctions
		{
			get{return mAvailableFunctions;}
		}
		/// <summary>
		/// Without a current reporting file, the getter returns false and the setter does nothing.
		/// </summary>
		public bool IsNormalReport
		{
			get
			{
				if (mReportingFile != null)
				{
					return mReportingFile.mIsNormalReport;
				}
				else
					return false;
			}
			set
			{
				if (mReportingFile != null)
					mReportingFile.mIsNormalReport = value;
			}
		}
		public bool SyncOnline
		{
			get{return mSyncOnline;}
			set{mSyncOnline = value;}
		}
		public bool SyncAuto
		{
			get{return mSyncAuto;}
			set{mSyncAuto = value;}
		}
		public bool SyncAutoOnSwitchUser
		{
			get{return mSyncAutoOnSwitchUser;}
			set{mSyncAutoOnSwitchUser = value;}
		}
		public bool SyncNewUser
		{
			get{return mSyncNewUser;}
			set{mSyncNewUser = value;}
		}

		public bool DocumentProtection
		{
			get{return mDocumentProtection;}
			set{mDocumentProtection = value;}
		}

		public decimal PersonKey
		{
			get { return mPersonKey; }
			set	{ mPersonKey = value; }
		}

		public decimal ReportKey
		{
			get { return mReportKey; }
			set { mReportKey = value; }
		}

		public string DocumentPassword
		{
			set{mDocumentPassword = value;}
		}

		public bool KeyboardBlockingEnabled
		{
			get{return mKeyboardBlockingEnabled;}
			set{mKeyboardBlockingEnabled = value;}
		}

		/// <summary>
		/// Like the other peripheral and recorder settings in this region, the setter stores the
		/// value and calls UpdateUserEditMode. That call applies it at once when reporting is
		/// initialized, or marks it pending otherwise.
		/// </summary>
		public bool StopOnPlayReleased
		{
			get { return mStopOnPlayReleased; }
			set 
			{ 
				mStopOnPlayReleased = value;
				UpdateUserEditMode(mEditMode);
			}
		}

		public bool StopOnRecReleased
		{
			get { return mStopOnRecReleased; }
			set 
			{ 
				mStopOnRecReleased = value;
				UpdateUserEditMode(mEditMode);
			}
		}

		public bool DoubleClickSeeks
		{
			get { return mDoubleClickSeeks; }
			set
			{
				mDoubleClickSeeks = value;
				UpdateUserEditMode(mEditMode);
			}
		}

		public bool ConfirmRecord
		{
			get { return mConfirmRecord; }
			set 
			{ 
				mConfirmRecord = value;
				UpdateUserEditMode(mEditMode);
			}
		}

		/// <summary>
		/// The setter clamps to the range 150 to 1000 before applying: 2000 becomes 1000, 100
		/// becomes 150, and 500 stays 500.
		/// </summary>
		public int DoubleClickSpeed
		{
			get { return mDoubleClickSpeed; }
			set
			{
				mDoubleClickSpeed = value>1000?1000:value;
				mDoubleClickSpeed = mDoubleClickSpeed<150?150:mDoubleClickSpeed;
				UpdateUserEditMode(mEditMode);
			}
		}

		public bool SingleProcessorAffinity
		{
			get{return SoundRecorder.recordingSystem.SingleProcessorAffinity;}
			set{if (SoundRecorder != null) SoundRecorder.recordingSystem.SingleProcessorAffinity = value;}
		}
		public SoundRecorder SoundRecorder
		{
			get{return mCurrentSoundRecorder;}
		}
		/// <summary>
		/// Tone and PlaybackSpeed forward to the current recorder's recording system.
		/// InitializeReport or SetActiveDocument must have set a current recorder first.
		/// </summary>
		public int Tone
		{
			get{return mCurrentSoundRecorder.recordingSystem.Tone;}
			set{mCurrentSoundRecorder.recordingSystem.Tone = value;}
		}

		public int PlaybackSpeed
		{
			get{return mCurrentSoundRecorder.recordingSystem.PlaybackSpeed;}
			set{mCurrentSoundRecorder.recordingSystem.PlaybackSpeed = value;}
		}
		public int AutoBackspaceIntreval
		{
			get{return mAutoBackspaceIntreval;}
			set
			{
				mAutoBackspaceIntreval = value; 
				UpdateUserEditMode(mEditMode);
			}
		}
		public bool AutoPunctuation
		{
			get{return mAutoPunctuation;}
			set
			{
				mAutoPunctuation = value; 
				UpdateUserEditMode(mEditMode);
			}
		}

		/// <summary>
		/// Read by UpdateUserEditMode. In PHILIPS_SPEECH mode it permits recording and appending
		/// for authors only; in other modes it sets overwrite, record and append directly.
		/// InitializeReport forces it off for MCI and on for PHILIPS.
		/// </summary>
		public bool DCAllowRecording
		{
			get { return mDCAllowRecording; }
			set
			{ 
				mDCAllowRecording = value;
				UpdateUserEditMode(mEditMode);
			}
		}

		public bool AcousticFeedback
		{
			get{return mAcousticFeedback;}
			set
			{
				mAcousticFeedback = value;
				UpdateUserEditMode(mEditMode);
			}
		}

		/// <summary>
		/// UpdateUserEditMode parses the pedal names into PEDAL_FUNCTION. An empty string leaves
		/// that pedal's function unchanged, and a name that isn't a member (Enum.Parse is
		/// case-sensitive here) throws ArgumentException.
		/// </summary>
		public string LeftPedalFunction
		{
			get{return mLeftPedalFunction;}
			set
			{
				mLeftPedalFunction=value;
				UpdateUserEditMode(mEditMode);
			}
		}
		public string RightPedalFunction
		{
			get{return mRightPedalFunction;}
			set
			{
				mRightPedalFunction=value;
				UpdateUserEditMode(mEditMode);
			}
		}
		public string TopPedalFunction
		{
			get{return mTopPedalFunction;}
			set
			{
				mTopPedalFunction=value;
				UpdateUserEditMode(mEditMode);
			}
		}
		#endregion

		#region Norms Interactions
		public Dictionary<string, ReportingFile> ReportingFiles
		{
			get{return mReportingFiles;}
		}

		/// <summary>
		/// Empty string when no report is active.
		/// </summary>
		public string ReportingFileAlias
		{
			get 
			{
				if(mReportingFile != null)
				{
					return mReportingFile.mAlias;
				}
			else return "";
			}
		}
		#endregion

		/// <summary>
		/// Reads through the peripheral's dictation interface, so InitializeReportingControl must
		/// have created the peripheral control.
		/// </summary>
		public int VORLevel
		{
			get
			{
				return mPeripheralControl.dictInterface.recordingSystem.VORLevel;
			}
		}

		/// <summary>
		/// Write-only; ignored until InitializeReportingControl has created the peripheral control.
		/// </summary>
		public bool AllowRecording
		{
			set
			{
				if(mPeripheralControl != null)
				{
					mPeripheralControl.AllowRecording = value;
				}
			}
		}

		/// <summary>
		/// True when the configured hardware-events handling is "S". This makes
		/// InitializeReportingControl create a SpeechMagicPeripheralControl instead of a
		/// WindowsPeripheralControl.
		/// </summary>
		public bool UseSpeechMagicForHardWareEventsHandling
		{
			get { return GUIConfiguration.getInstance().PhilipsHardWareEventsHandling == "S"; }
		}

		public bool IsFinalizing
		{
			set { mIsFinalizing = value; }
		}

        /// <summary>
        /// Set by callers during a fast user switch; SynchronizePhilipsOnInitialize reads it and
        /// clears it.
        /// </summary>
        private bool _FastUserSwitchInProgress = false;
		public bool FastUserSwitchInProgress
		{
		   get { return _FastUserSwitchInProgress; }
		   set { _FastUserSwitchInProgress = value; }
		}
        #endregion

        #region Constructors + Singleton + Static

        /// <summary>
        /// Shared instance and a count of getInstance calls. The constructor resets the count to
        /// zero before the first call increments it, so that first call leaves References at 1.
        /// </summary>
        private static ReportingDirector _instance;
        private static int _numOfReference = 0;
        /// <summary>
        /// Shell API import used by DependencyCheck to turn reporting off on server editions of
        /// Windows.
        /// </summary>
        const int OS_ANYSERVER = 29;
        [DllImport("shlwapi.dll", EntryPoint = "#437", SetLastError = true)]
        private static extern bool IsOS(int os);

        /// <summary>
        /// Created and started in InitializeReportingControl only when performance timing is
        /// configured through ReportingShowPerformanceTime.
        /// </summary>
        private System.Diagnostics.Stopwatch sw = null;

        private bool wShowTiming = false;

        /// <summary>
        /// Returns the single reporting director and
        /// counts the reference.
        /// </summary>
        public static ReportingDirector getInstance()
        {
            if (_instance == null)
            {
                _instance = new ReportingDirector();
            }
            // Every call counts, including the one that created the instance; nothing in this
            // class decrements the count.
            _numOfReference++;
            return _instance;
        }

        /// <summary>
        /// Creates the reporting director.
        /// </summary>
		private ReportingDirector()
		{
            _numOfReference = 0;            
			InitializeComponent();
			
		}
        /// <summary>
        /// Retrieves the number of references that are
        /// currently scoped.
        /// </summary>
        public static int References
        {
            get { return _numOfReference; }
        }

        /// <summary>
        /// First-in, first-out queue of normal-report keys waiting for the engine's insert event
        /// while it records (see InsertNormal).
        /// </summary>
        private Queue<string> mReportTemplateKeys = new Queue<string>();
        
		#endregion

		#region IReportingControl Implementation

		/// <summary>
		/// Must run before the document methods, because it creates the dictionaries that
		/// SetActiveDocument, Close and RegisterNewReportingFile use. A second call therefore drops
		/// every registered file and cached file name.
		/// </summary>
		public void InitializeReportingControl(bool dictationInstalled)
		{
			#region Create PeripheralControl & SoundRecorder if doesn't exist

			// Subscribers receive the control first, before any peripheral or recorder state
			// exists.
			if(SetReportingControlEvent != null)
			{
				SetReportingControlEvent(this, null);
			}

			if (dictationInstalled)
			{
				if (mPeripheralControl == null)
				{
					// The hardware-events setting decides only the control type and the logged id.
					decimal lId = UseSpeechMagicForHardWareEventsHandling ? 123727m : 123728m;
					mPeripheralControl = UseSpeechMagicForHardWareEventsHandling ? new SpeechMagicPeripheralControl() : new WindowsPeripheralControl() as PeripheralControl;
					Logger.Log(lId);
				}
				if (mPeripheralControl != null)
				{ 
					mPeripheralControl.dictInterface = mStaticSoundRecorder;
					mPeripheralControl.Visible = false;
				}

				// Recording permission for the idle recorder follows DCAllowRecording.
				mStaticSoundRecorder.allowRecording = mDCAllowRecording;
                //connects to the pedal when not on design time
                if (LicenseManager.UsageMode != LicenseUsageMode.Designtime &&
                    ReportingModeHelper.ReportingConnectToSpeechMikeOnLoad())
				{
					// A deviceID of 0 means the device isn't open yet. Opening and event
					// registration therefore happen once, and later calls only reactivate the
					// device and recorder.
					if (mPeripheralControl.deviceID == 0)
					{
						mPeripheralControl.open();
						subscribeToEvents();
					}
					mPeripheralControl.activate();
					mStaticSoundRecorder.activate();
				}
			}

			#endregion

			mReportingFiles = new Dictionary<string, ReportingFile>();
			mPPSKeyToCachedReportingFileName = new Dictionary<decimal, string>();
			mAvailableFunctions = new ArrayList();
			mAvailableFunctions.Add("GotoNextField");
			mAvailableFunctions.Add("GotoPreviousField");

			// -1 means no saved report; ProvideRecordingSystem sets the real key once a saved
			// report is loaded.
			ReportKey = -1;

			if(LicenseManager.UsageMode != LicenseUsageMode.Designtime)
			{
				PersonKey = UserContext.getInstance().userPersonKey;
				// Removing before adding keeps a repeated call from subscribing the handler twice.
				RISDataStore.getInstance().LookupTableChanged -= ReportingDirector_LookupTableChanged;
				RISDataStore.getInstance().LookupTableChanged += ReportingDirector_LookupTableChanged;
			}

            wShowTiming = GUIConfiguration.getInstance().ReportingShowPerformanceTime;
            if (wShowTiming)
            {
                sw = new Stopwatch();
                sw.Start();
                
            }
		}

		/// <summary>
		/// Changes which recorder the peripheral buttons drive, deactivating the old one before
		/// activating the new one. Passing the recorder already connected, or running with
		/// connect-on-load off, changes nothing.
		/// </summary>
		public void ConnectToPeripheralControl(SoundRecorder aDictationInterface)
		{
			if (ReportingModeHelper.ReportingConnectToSpeechMikeOnLoad())
			{
				if(mPeripheralControl.dictInterface!=aDictationInterface)
				{
					mPeripheralControl.dictInterface.deactivate();
					mPeripheralControl.dictInterface = aDictationInterface;
					mPeripheralControl.dictInterface.activate();
				}
			}
		}

		/// <summary>
		/// Hands button control back to the static recorder; the peripheral control must already
		/// exist.
		/// </summary>
		public void DisconnectPeripheralControl()
		{
			mPeripheralControl.dictInterface.deactivate();
			mPeripheralControl.dictInterface = mStaticSoundRecorder;
			mPeripheralControl.dictInterface.activate();
		}

		public void OpenSpeechAccuracyTrainer()
		{
			if(mSpeechMagic != null)
			{
				mSpeechMagic.IsTrainingPossibleReportingMenu();
			}
		}

		public void OpenPersonalLexiconManager()
		{
			if(mSpeechMagic != null)
			{
				mSpeechMagic.RunPersonalLexiconManager();
			}
		}
		/// <summary>
		/// Selects the back end for aReportingMode and wires it into the static recorder and the
		/// peripheral control. IDLE and DRAGON only log and leave mReportingInitialized as it was,
		/// while an unknown value clears it. Each supported branch ends with UpdateUserEditMode so
		/// cached settings reach the new back end. Every path resets playback speed and tone at the
		/// end.
		/// </summary>
		public void InitializeReport(ReportingMode aReportingMode)
		{
			mRecordingMode = aReportingMode;
			switch(mRecordingMode)
			{
				case ReportingMode.IDLE:
					Logger.Log(100440m);
					break;
				case ReportingMode.PHILIPS_SPEECH:
					Logger.Log(100439m);

					try
					{
						// The engine is obtained once and kept across mode switches; PHILIPS mode
						// closes its recognizers instead of dropping it.
						if(mSpeechMagic == null)mSpeechMagic = r2SmControl.speechMagicInterface.getInstance();

						if(mSpeechMagic != null)
						{
							mSpeechMagic.OnSpeechAccuracyTrainerEnd += ActivateMic;
							mSpeechMagic.OnPersonalLexiconManagerEnd += ActivateMic;
						}
						mStaticSoundRecorder.recordingSystem = mSpeechMagic;
						mCurrentSoundRecorder = mStaticSoundRecorder;
						mPeripheralControl.dictInterface = mStaticSoundRecorder;

						mSpeechMagic.TempStoragePath = mTempStoragePath;

						mReportingInitialized = true;
						UpdateUserEditMode(mEditMode);
						mGrammarForm = ReportingHelper.getInstance().SMGrammarControl;
					}
					catch(Exception e)
					{
						// A failure leaves reporting uninitialized, so later setting changes are
						// only flagged as pending.
						Logger.Log(100441m, e.ToString());
						mReportingInitialized = false;
						break;
					}
					break;
				case ReportingMode.DRAGON:
					Logger.Log(100442m);
					break;
				case ReportingMode.MCI:
					Logger.Log(100443m);
					if(mMCIRecorder == null)mMCIRecorder = new mciRecordingSystem();
					mStaticSoundRecorder.recordingSystem = mMCIRecorder;
					mCurrentSoundRecorder = mStaticSoundRecorder;
					mPeripheralControl.dictInterface = mStaticSoundRecorder;				
					// This goes through the property, so UpdateUserEditMode runs. If reporting
					// wasn't initialized yet, that call only marks the update pending; the
					// explicit call below then applies it.
					DCAllowRecording = false;					

					mReportingInitialized = true;
					UpdateUserEditMode(mEditMode);
					break;
				case ReportingMode.PHILIPS:
					Logger.Log(100444m);
					if(mPhilipsRecorder == null) mPhilipsRecorder = PhilipsRecordingSystem.getInstance();
					mPhilipsRecorder.AudioWizardCompleteEvent += DoAudioWizardComplete;

					#region SpeechMagic
					if(mSpeechMagic != null)
					{
						mSpeechMagic.OnSpeechAccuracyTrainerEnd -= ActivateMic;
						mSpeechMagic.OnPersonalLexiconManagerEnd -= ActivateMic;

						// The engine stays allocated, but its recognizers are closed and the mic
						// reactivation handlers are removed while this mode is active.
						mSpeechMagic.CloseRecognizers();
					}
					#endregion

					mStaticSoundRecorder.recordingSystem = mPhilipsRecorder;
					mCurrentSoundRecorder = mStaticSoundRecorder;

					DCAllowRecording = true;

					mReportingInitialized = true;
					UpdateUserEditMode(mEditMode);
					break;
				default:
					mReportingInitialized = false;
					break;
			}

			ReportingHelper.getInstance().ResetPlaybackSpeedTone();
		}

		/// <summary>
		/// External users and server systems get no reporting at all. Speech-enabled sites ask the
		/// engine, whose result array holds dictation at index 0 and speech at index 1. Other sites
		/// ask the recorder, use only index 0, and report speech as unavailable.
		/// </summary>
		public void DependencyCheck(out bool aIsDictationInstalled, out bool aIsSpeechInstalled)
		{
			//No Reporting for external users and on servers
            if (ReportingModeHelper.ExternalReportingUser() || IsOS(OS_ANYSERVER))
			{
				aIsDictationInstalled = false;
				aIsSpeechInstalled = false;
			}
			else if(ReportingModeHelper.SMEnabledSite())
			{
				IRecordingSystem r2SpeechMagic = speechMagicInterface.getInstance();
				bool[] lIsInstalledDependacy = r2SpeechMagic.DependencyCheck();
				aIsDictationInstalled = lIsInstalledDependacy[0];
				aIsSpeechInstalled = lIsInstalledDependacy[1];
				r2SpeechMagic = null;
			}
			else //Philips
			{
				IRecordingSystem r2PhilipsSpeechMike = PhilipsRecordingSystem.getInstance();
				bool[] lIsInstalledDependacy = r2PhilipsSpeechMike.DependencyCheck();
				aIsDictationInstalled = lIsInstalledDependacy[0];
				aIsSpeechInstalled = false;
				r2PhilipsSpeechMike = null;
			}
		}

		/// <summary>
		/// Sets the recorder settings XML on IRecordingSystem itself rather than on one back end.
		/// </summary>
		public void InitializeRecorder(string aXmlRecorderSettings)
		{
			IRecordingSystem.Settings = aXmlRecorderSettings;
		}

		/// <summary>
		/// Returns true only when the profile loads and SynchronizePhilipsOnInitialize accepts the
		/// sync outcome. On any failure the engine is cleaned up and released, so later calls that
		/// check mSpeechMagic for null skip speech features.
		/// </summary>
		public bool InitializePhilips(string aXmlProfile, string aUser)
		{
			if(mSpeechMagic != null)
			{
				if(mSpeechMagic.LoadProfile(aXmlProfile, aUser))
				{
					if(SynchronizePhilipsOnInitialize()) 
					{
						return true;
					}
				}
				mSpeechMagic.CleanUp();
				mSpeechMagic = null;
			}
			return false;
		}

		/// <summary>
		/// Decides whether a profile sync runs and whether its failure is fatal. A user not yet in
		/// the cache needs a sync: with SyncNewUser off the result is false, otherwise the sync is
		/// marked required. A cached user returns true without syncing when the switch-user option
		/// (during a fast switch) or SyncAuto (otherwise) is off. Example: a cached user with
		/// SyncAuto and SyncOnline on whose sync fails still gets true, because the sync wasn't
		/// required. A new user with SyncOnline off gets false.
		/// </summary>
		private bool SynchronizePhilipsOnInitialize()
		{
			//Sync inCache ?
			if(mSpeechMagic.IsUserInCache() == false)
			{
				//Sync new User ?
				if(mSyncNewUser==false)
				{
					Logger.Log(100445m);
					return false;
				}
				mSyncRequired = true;
			}
			else
			{
				// The fast-switch flag is consumed here, so only the first initialize after a
				// switch follows the switch-user rule.
				if(_FastUserSwitchInProgress==true)
				{
					_FastUserSwitchInProgress = false;
					//SyncAutoOnSwitchUser ?
					if(GUIConfiguration.getInstance().SMSyncAutoOnSwitchUser==false)
					{
						Logger.Log(100446m);
						return true;
					}
				}
				else
				{
					//SyncAuto ?
					if(mSyncAuto==false)
					{
						Logger.Log(100447m);
						return true;
					}
				}
				mSyncRequired = false;
			}
			
			//SyncOnline ?
			if(mSyncOnline)
			{
				if (SynchronizePhilips() == false)
				{
					//Sync online required ?
					if(mSyncRequired)
					{
						Logger.Log(100448m);
						return false;
					}
				}
				Logger.Log(100449m);
				return true;
			}
			else if(mSyncRequired)
			{
				Logger.Log(100448m);
				return false;
			}
			else
			{
				return true;
			}
		}

		/// <summary>
		/// Requires an engine; when the engine's sync fails, it logs and returns false.
		/// </summary>
		public bool SynchronizePhilips()
		{
			if (mSpeechMagic.Synchronize() == false)
			{
				Logger.Log(100448m);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Without a loaded user profile, nothing changes apart from a log entry. Otherwise
		/// reporting is marked initialized, and settings changed earlier while uninitialized are
		/// applied now.
		/// </summary>
		public void InitRecognizers()
		{
			if(mSpeechMagic.mUserProfile != null)
			{
				mSpeechMagic.InitRecognizers();
				mReportingInitialized = true;
				if(mPendingUpdateUserEditMode==true)UpdateUserEditMode(mEditMode);
			}
			else Logger.Log(100450m);
		}

		/// <summary>
		/// A visible form reached from another thread is re-posted to its own thread with
		/// BeginInvoke, and this call returns at once. On the form's thread, in PHILIPS_SPEECH mode
		/// with an engine, a visible form is cleared and refilled from the engine. A hidden or null
		/// form only sets the helper's pending flag so the grammar loads later. Other modes only
		/// write timing to the console.
		/// </summary>
		public void LoadGrammarForm(GrammarForm aGrammarForm)
		{
			if (aGrammarForm != null && aGrammarForm.Visible && aGrammarForm.InvokeRequired)
			{
				aGrammarForm.BeginInvoke(new LoadGrammarFormDelegate(LoadGrammarForm), aGrammarForm);
			}
			else
			{
                var swLoadGrammarForm = new Stopwatch();
                swLoadGrammarForm.Start();

				if(mRecordingMode == ReportingMode.PHILIPS_SPEECH && mSpeechMagic != null)
				{
					if (aGrammarForm != null && aGrammarForm.Visible)
					{
                        var sw = new Stopwatch();
                        sw.Start();

						aGrammarForm.Clear();
						mSpeechMagic.AddGrammarsToGrammarForm(aGrammarForm, true);

                        sw.Stop();
                        Console.WriteLine("*************************** LoadGrammarForm:" + sw.ElapsedMilliseconds);
                        sw = null;

						aGrammarForm.TreeView.BeginUpdate();
						aGrammarForm.TreeView.EndUpdate();
					}
					else
					{
						ReportingHelper.getInstance().mPendingLoadGrammar = true;
					}
				}
                Console.WriteLine("LoadGrammarForm:" + swLoadGrammarForm.ElapsedMilliseconds);
			}
		}

		public void ChangeRecognizer(Recognizer aRecognizer)
		{        
			if (mSpeechMagic != null)
			{
				mSpeechMagic.SetActiveRecognizer(aRecognizer);
			}
		}

		/// <summary>
		/// Acts only when the static recorder runs on the engine, and then also forces
		/// PHILIPS_SPEECH mode. "Command" and "Dictation" select those recognizers; any other text,
		/// null included, selects Both.
		/// </summary>
		public void ChangeRecognizer(string aRecognizer)
		{
			if(mStaticSoundRecorder.recordingSystem is speechMagicInterface)
			{
				mRecordingMode = ReportingMode.PHILIPS_SPEECH;
				Recognizer wRecognizer = Recognizer.Both;
				if(aRecognizer == "Command") wRecognizer = Recognizer.Command;
				else if(aRecognizer == "Dictation") wRecognizer = Recognizer.Dictation;

				if(mSpeechMagic != null)
				{
					mSpeechMagic.SetActiveRecognizer(wRecognizer);
				}
			}
		}

		public void RecordFromFile(string aFile)
		{
			if(mSpeechMagic != null)
			{
				mSpeechMagic.RecordFromFile(aFile);
			}
		}

		/// <summary>
		/// While the engine is recording, field navigation goes through the engine; otherwise the
		/// document moves straight to the next or previous jump field. This method is also the
		/// MoveToFieldEvent handler registered in subscribeToEvents.
		/// </summary>
		public void MoveToField(bool bForward)
		{
			if(mSpeechMagic != null && (mSpeechMagic.State == PhilipsState.Recording) )
			{
				mSpeechMagic.MoveToField(bForward);
			}
			else
			{
				mReportingSystem.MoveToJumpField(bForward);
			}
		}

		/// <summary>
		/// Looks up a jump point field by id in the document map; an active reporting system is
		/// required.
		/// </summary>
		public void MoveToField(string aId)
		{
			mReportingSystem.MoveToField(
				mReportingSystem.DocumentMap.GetFieldById(aId, typeof(JumpPointField)));
		}

		#region Handlers
		/// <summary>
		/// Handler for the engine's named-field event: every jump point whose name matches the
		/// phonetic text is passed to NextFieldInRange.
		/// </summary>
		public void MoveToNamedFieldEvent(string aPhonetic)
		{
			List<Field> lFields = mReportingSystem.DocumentMap.GetFieldsByName(aPhonetic, typeof(JumpPointField));
			mReportingSystem.NextFieldInRange(lFields);
		}

		public void MoveToEndOfField(object sender, EventArgs e)
		{
			if(mSpeechMagic != null && (mSpeechMagic.State == PhilipsState.Recording) )
			{
				mSpeechMagic.MoveToEndOfField();
			}
			else
			{
				mReportingSystem.MoveToEndOfField();
			}
		}
		/// <summary>
		/// Jumps forward one field, then to that field's end through MoveToEndOfField, which uses
		/// the engine when it is recording.
		/// </summary>
		public void MoveToNextEndOfField(object sender, EventArgs e)
		{
			mReportingSystem.MoveToJumpField(true);
			MoveToEndOfField(this,null);
		}
		public void MoveToStartOfField(object sender, EventArgs e)
		{
			if(mSpeechMagic != null && (mSpeechMagic.State == PhilipsState.Recording) )
			{
				mSpeechMagic.MoveToStartOfField();
			}
			else
			{
				mReportingSystem.MoveToStartOfField();
			}
		}

		/// <summary>
		/// Clears the field under the cursor, then refreshes the helper's section list so it shows
		/// the change.
		/// </summary>
		public void DeleteField(object sender, EventArgs e)
		{
			mReportingSystem.ClearField(mReportingSystem.GetCurrentField());
			ReportingHelper.getInstance().rptSections1.Refresh();
		}

		/// <summary>
		/// Deletes the current recorder's audio from its position to the stream end. Nothing
		/// happens without an active reporting system.
		/// </summary>
		public void DeleteDictationToEnd()
		{
			if(mReportingSystem != null)
			{
				mCurrentSoundRecorder.recordingSystem.delete(mCurrentSoundRecorder.alias, mCurrentSoundRecorder.position, mCurrentSoundRecorder.streamLength);
			}
		}
		#endregion

		public void SetFocusToWord()
		{
			if (mReportingSystem != null)
				mReportingSystem.ReDraw();
		}

		public void StartAudioWizard()
		{
			if(mCurrentSoundRecorder != null)
			{
				mCurrentSoundRecorder.recordingSystem.StartAudioWizard();
			}
		}

		public void StartInitialTraining()
		{
			if(mCurrentSoundRecorder != null)
			{
				mCurrentSoundRecorder.recordingSystem.StartInitialTraining();
				mPeripheralControl.activate();
			}
		}

		//set the appropriate event handler for the system
		public void VolumeMeterEnable(bool aEnable)
		{
			IRecordingSystem.OnSetVolume -= DoSetVolume;
			if(aEnable)IRecordingSystem.OnSetVolume += DoSetVolume;
		}


		public string[] PhoneticTranscribe(string aPhrase)
		{
			if(mSpeechMagic != null)
			{
				return mSpeechMagic.PhoneticTranscribe(aPhrase);
			}
			return null;
		}
		/// <summary>
		/// Inserts an autotext file by raising InsertAutoTextEvent, or through the engine in
		/// PHILIPS_SPEECH mode. It returns early with a message for a locked document, a missing
		/// document, or a cursor outside an editable region unless aOverrideUserInputRule is set.
		/// An empty path only raises InsertAutoTextCompleteEvent. A non-empty path does nothing
		/// unless aByClick is true and the file exists.
		/// </summary>
		public void InsertAutoText(string aDocFile, bool aByClick, bool aOverrideUserInputRule, bool isSystemValueTypeAutoText = false)
		{
			// speedup
			var hide = GUIConfiguration.getInstance().SmoothATAddition;

			// With SmoothATAddition on, the active MDI child is hidden behind a loading screen.
			// The finally block removes the screen on every exit, including the early returns.
			if (hide) {
				GuiHelper.ActiveMdiChild.Tag = "NoBWNoPatientIdentificationNoSuspendLayout";
				GuiHelper.HideWithLoadingScreen(GuiHelper.ActiveMdiChild);
			}

			try {
				if(mReportingSystem != null)
				{
					if (mReportingSystem.ReadOnly)
					{
						MessageBoxCS.Show("Cannot insert Autotext. Document is locked.");
						return;
					}

					if(mReportingSystem.Document == null)
					{
						MessageBoxCS.Show("No active document to insert Autotext.");
						return;
					}

					if(aOverrideUserInputRule == false && !mReportingSystem.IsEditableRegion())
					{
						MessageBoxCS.Show("Autotexts must be inserted within editable fields");
						return;
					}

					if(aDocFile != "")
					{
						if(aByClick && File.Exists(aDocFile) && mReportingSystem != null && mReportingSystem.Document != null) 
						{
							if(mRecordingMode == ReportingMode.PHILIPS_SPEECH && mSpeechMagic != null && !isSystemValueTypeAutoText)
							{
								// The event receives a third element, "true", only on this path
								// and only when the engine reports that it inserted the file
								// itself.
								if (mSpeechMagic.InsertAutoTextFile(aDocFile))
								{
									if (InsertAutoTextEvent != null) 
										InsertAutoTextEvent(new string[]{aDocFile, aOverrideUserInputRule.ToString(), "true"});
								}
							}
							else
							{
								if (InsertAutoTextEvent != null)
									InsertAutoTextEvent(new string[]{aDocFile, aOverrideUserInputRule.ToString()});
							}
						}
					}
					else
					{
						if(InsertAutoTextCompleteEvent!=null)InsertAutoTextCompleteEvent();
					}

				}
			}
			catch
			{
				throw;
			}
			finally
			{
				if (hide) {
					GuiHelper.RemoveLoadingScreen(GuiHelper.ActiveMdiChild);
				}
			}
		}
		/// <summary>
		/// While the engine is recording, the insert is deferred: the key is queued, the engine is
		/// asked to queue an insert command, and mSpeechMagic_OnNonVocalCommandSAInsertEvent
		/// performs the insert later. Otherwise InsertNormalEvent and then
		/// InsertNormalCompletedEvent are raised at once, and only when InsertNormalEvent has
		/// subscribers. Example: two inserts during recording queue keys A then B; the first engine
		/// event inserts A and the second inserts B.
		/// </summary>
		public void InsertNormal(string aReportTemplateKey)
		{
			// Requires an active reporting system; a locked document only shows a message.
			if(ReportingSystem.ReadOnly)
			{
				MessageBoxCS.Show("Cannot insert Normal. Document is locked.");
			}
			else
			{
				// speedup
				var hide = GUIConfiguration.getInstance().SmoothATAddition;

				if (hide) {
					GuiHelper.ActiveMdiChild.Tag = "NoBWNoPatientIdentificationNoSuspendLayout";
					GuiHelper.HideWithLoadingScreen(GuiHelper.ActiveMdiChild);
				}

				try {
					if(mRecordingMode == ReportingMode.PHILIPS_SPEECH && mSpeechMagic != null)
					{
						if (mSpeechMagic.IsRecording())
						{
							mReportTemplateKeys.Enqueue(aReportTemplateKey);

							mSpeechMagic.QueueNonVocalCommand(SpeechMagicNonVocalCommand.InsertingSection);
							// Each copy of the handler removes itself and takes the oldest stored
							// key, so inserts queued before it fires go in once each, in order.
							mSpeechMagic.OnNonVocalCommandSAInsertEvent += mSpeechMagic_OnNonVocalCommandSAInsertEvent;
						}
						else
						{
							if(InsertNormalEvent != null)
							{
								InsertNormalEvent(aReportTemplateKey);
								InsertNormalCompletedEvent();
							}
						}
					}
					else
					{
						if(InsertNormalEvent != null)
						{
							InsertNormalEvent(aReportTemplateKey);
							InsertNormalCompletedEvent();
						}
					}
				}
				finally {
					if (hide) {
						GuiHelper.RemoveLoadingScreen(GuiHelper.ActiveMdiChild);
					}
				}
			}
		}


		/// <summary>
		/// When this runs with an empty key queue, Dequeue throws InvalidOperationException.
		/// </summary>
		private void mSpeechMagic_OnNonVocalCommandSAInsertEvent(object sender, EventArgs e)
		{
			mSpeechMagic.OnNonVocalCommandSAInsertEvent -= mSpeechMagic_OnNonVocalCommandSAInsertEvent;
			string wReportTemplateKey = mReportTemplateKeys.Dequeue();
			if (InsertNormalEvent != null)
			{
				InsertNormalEvent(wReportTemplateKey);
				InsertNormalCompletedEvent();
			}
		}

		/// <summary>
		/// Uses the same lock check as InsertNormal but is never deferred. The template event and
		/// its completion event are raised only when InsertTemplateEvent has subscribers.
		/// </summary>
		public void InsertTemplate(string aReportTemplateKey)
		{
			if(ReportingSystem.ReadOnly)
			{
				MessageBoxCS.Show("Cannot insert Template. Document is locked.");
			}
			else
			{
				if(InsertTemplateEvent != null)
				{
					InsertTemplateEvent(aReportTemplateKey);
					InsertTemplateCompletedEvent();
				}
			}
		}

		/// <summary>
		/// Synchronizes the engine cache for the context of the user's stored speech profile;
		/// timing is logged even if the call throws.
		/// </summary>
		public void SyncUserCache()
		{
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " ReportingDirector mSpeechMagic.SynchronizeCache started");

            var sw = new Stopwatch();
            sw.Start();
            try
            {
				if(mSpeechMagic != null)
				{
					mSpeechMagic.SynchronizeCache(UserPreferenceContainer.getInstance().GetSMProfile.Context);
				}
            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog",
                    "Thread ID: " + Thread.CurrentThread.ManagedThreadId +
                    " ReportingDirector mSpeechMagic.SynchronizeCache finished and took: " + sw.ElapsedMilliseconds);

                sw.Stop();
                sw = null;
            }

		}
		/// <summary>
		/// Pushes every cached setting to the engine, the current recorder and the peripheral
		/// control. Before initialization it only sets mPendingUpdateUserEditMode, which
		/// InitRecognizers replays. After initialization the peripheral control must exist.
		/// </summary>
		public void UpdateUserEditMode(UserMode aUserMode)
		{
			if (ReportingInitialized)
			{
				if(SetReportingControlEvent != null)
				{
					SetReportingControlEvent(this, null);
				}

				if(aUserMode == UserMode.Author)
				{
					if (mSpeechMagic != null)
					{
						mSpeechMagic.EditMode = EditModeType.Author;
					}
				}
				else if(aUserMode == UserMode.Correction)
				{
					if (mSpeechMagic != null)
					{
						mSpeechMagic.EditMode = EditModeType.Correction;
					}
				}

				if (mCurrentSoundRecorder != null)
				{
					if (mRecordingMode == ReportingMode.PHILIPS_SPEECH)
					{
						// This branch runs only in PHILIPS_SPEECH mode, so overwriting is always
						// off. Authors may record and append when DCAllowRecording is on;
						// correctors never can.
						mCurrentSoundRecorder.allowOverwritting = (aUserMode == ReportingDirector.UserMode.Author && !(mRecordingMode == ReportingMode.PHILIPS_SPEECH));
						mCurrentSoundRecorder.allowRecording = (aUserMode == ReportingDirector.UserMode.Author && mDCAllowRecording);
						mCurrentSoundRecorder.allowAppending = (aUserMode == ReportingDirector.UserMode.Author && mDCAllowRecording);
						mCurrentSoundRecorder.AutoBackspaceIntreval = mAutoBackspaceIntreval;
					}
					else
					{
						// Non-speech modes ignore the user mode and follow DCAllowRecording alone.
						mCurrentSoundRecorder.allowOverwritting = mDCAllowRecording;
						mCurrentSoundRecorder.allowRecording = mDCAllowRecording;
						mCurrentSoundRecorder.allowAppending = mDCAllowRecording;
						mCurrentSoundRecorder.AutoBackspaceIntreval = mAutoBackspaceIntreval;
					}
				}

				if(mRecordingMode == ReportingMode.PHILIPS_SPEECH)
				{
					if (mSpeechMagic != null)
					{
						mSpeechMagic.AcousticFeedback = mAcousticFeedback;
						mSpeechMagic.AutoPunctuation = mAutoPunctuation;
					}
				}
				else if(mRecordingMode == ReportingMode.MCI)
				{
					mCurrentSoundRecorder.acousticFeedback = mAcousticFeedback;
				}
				else if(mRecordingMode == ReportingMode.PHILIPS)
				{
					mPhilipsRecorder.AcousticFeedback = mAcousticFeedback;
				}

				mPeripheralControl.doubleClickSpeed = mDoubleClickSpeed;
				mPeripheralControl.confirmRecord = mConfirmRecord;
				mPeripheralControl.doubleClickSeeks = mDoubleClickSeeks;

				mPeripheralControl.stopOnPlayReleased = mStopOnPlayReleased;
				mPeripheralControl.stopOnRecReleased = mStopOnRecReleased;

				if(mLeftPedalFunction != "")PeripheralControl.leftPedalFunction = (Velneto.RISr2.Peripherals.PEDAL_FUNCTION)Enum.Parse(typeof(Velneto.RISr2.Peripherals.PEDAL_FUNCTION),mLeftPedalFunction);
				if(mRightPedalFunction != "")PeripheralControl.rightPedalFunction = (Velneto.RISr2.Peripherals.PEDAL_FUNCTION)Enum.Parse(typeof(Velneto.RISr2.Peripherals.PEDAL_FUNCTION),mRightPedalFunction);
				if(mTopPedalFunction != "")PeripheralControl.topPedalFunction = (Velneto.RISr2.Peripherals.PEDAL_FUNCTION)Enum.Parse(typeof(Velneto.RISr2.Peripherals.PEDAL_FUNCTION),mTopPedalFunction);
			}
			else mPendingUpdateUserEditMode = true;
		}

		/// <summary>
		/// Acts only when PPSKey as text equals the current file's alias. Decimal text keeps its
		/// scale, so 42m matches "42" but 42.0m gives "42.0" and does not. On a match, the file and
		/// its cached name are forgotten, the static recorder becomes current, the reporting system
		/// is cleared, and the mode is taken from the static recorder's back end.
		/// CloseReportCompleteEvent is raised even when nothing matched.
		/// </summary>
		public void Close(decimal PPSKey)
		{
			if(mReportingFile!=null)
			{
				if (PPSKey.ToString() == mReportingFile.mAlias)
				{
					Logger.Log(100451m, reportingMode.ToString());

					mReportingFiles.Remove(mReportingFile.mAlias);
					mPPSKeyToCachedReportingFileName.Remove(PPSKey);
					mReportingFile = null;
					mCurrentSoundRecorder = mStaticSoundRecorder;
					mReportingSystem = null;

					if(mStaticSoundRecorder.recordingSystem is speechMagicInterface)
					{
						mRecordingMode = ReportingMode.PHILIPS_SPEECH;
					}
					else mRecordingMode = ReportingMode.PHILIPS;
				}
			}
			if (CloseReportCompleteEvent != null)
				CloseReportCompleteEvent();
		}

		/// <summary>
		/// Marks finalization so the next GatherSpeechReportingFilesForSave skips the recognition
		/// file. In PHILIPS_SPEECH mode with an engine, it also strips formatting and copies the
		/// saved document file's bytes into the first report row. Exceptions are logged and not
		/// rethrown.
		/// </summary>
		public void SpeechMagicFinalization(DataSetContainer aDSC)
		{
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " ReportingDirector SpeechMagicFinalization started");

            var sw = new Stopwatch();
            sw.Start();
            try
            {
                Logger.Log(123697m);

                // Set before the mode check, so the flag also affects the gather in non-speech
                // modes.
                mIsFinalizing = true;

			    if(reportingMode == ReportingMode.PHILIPS_SPEECH && mSpeechMagic != null)
			    {
                    mSpeechMagic.RemoveFormatting();

				    aDSC.reportDetail.REPORT[0].DOCUMENT = FileHelper.ReadAllBytes(mReportingSystem.FileName);
                }
                Logger.Log(123698m);
            }
            catch (Exception e)
            {
                Logger.Log(100441m, string.Format("SpeechMagicFinalization exception was thrown = {0}", e.ToString()));                
            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog",
                    "Thread ID: " + Thread.CurrentThread.ManagedThreadId +
                    " ReportingDirector SpeechMagicFinalization finished and took: " + sw.ElapsedMilliseconds);

                sw.Stop();
                sw = null;
            }
		}

		/// <summary>
		/// Runs only in speech mode with an engine and the automatic adaptation setting on; it then
		/// needs a current reporting file for its alias.
		/// </summary>
		public void RegisterForAdaptation()
		{
			if(reportingMode == ReportingMode.PHILIPS_SPEECH && mSpeechMagic != null)
			{
				if (GUIConfiguration.getInstance().ReportingSMRegisterAdaptationAuto)
				{
					mSpeechMagic.RegisterForAdaptation(mReportingFile.mAlias);
				}
			}
		}

		/// <summary>
		/// Enabling creates a 300 ms timer that stays stopped until a wind button is pressed.
		/// Disabling disposes it, so the press handlers' null checks skip scrolling.
		/// </summary>
		public void SetWorklistMode(bool aSetWorkListMode)
		{
			if(aSetWorkListMode)
			{
				mWorkListMode = true;
				// Each enable creates a new timer; the previous one is disposed, so it stops.
				if(mTimerSrollWorklist != null) mTimerSrollWorklist.Dispose();
				mTimerSrollWorklist = new System.Timers.Timer();
				mTimerSrollWorklist.Interval = 300;
				mTimerSrollWorklist.Elapsed += TimerScrollWorklist_Tick;
			}
			else
			{
				mWorkListMode = false;
				if(mTimerSrollWorklist != null)
				{
					mTimerSrollWorklist.Dispose();
					mTimerSrollWorklist = null;
				}
			}
		}

		/// <summary>
		/// The first tick comes after 300 ms, then every 20 ms until the release handler restores
		/// 300. Example: holding fast-forward for one second sends one {DOWN} on press, one at 300
		/// ms, and about 35 more. System.Timers.Timer raises Elapsed on a thread-pool thread, so
		/// SendKeysEvent subscribers run off the UI thread.
		/// </summary>
		private void TimerScrollWorklist_Tick(object sender, EventArgs e)
		{
			mTimerSrollWorklist.Interval = 20; 
			if (mScrollWorklistFF)
				DoSendKeys("{DOWN}");
			else
				DoSendKeys("{UP}");
		}
		#endregion


        /// <summary>
        /// Makes the given document current and aligns the peripheral, the recognizer and the
        /// helper panels with it. Signed or approved reports lock the helper panels. When
        /// registered files exist, reselecting the same alias only repopulates and returns early; a
        /// new alias stops the old recorder, switches to aDictationControl and aReportingSystem,
        /// and reloads panels only when the study list changed. With no registered files, only the
        /// peripheral and panel states change and no completion event is raised.
        /// </summary>
        public void SetActiveDocument(string aAlias, SoundRecorder aDictationControl, IReportingSystem aReportingSystem, RISContext aDSC)
        {
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " ReportingDirector SetActiveDocument started");

            var sw = new Stopwatch();
            sw.Start();
            try
            {
                mIsFinalizing = false;

                // Reads the first PPS row, so aDSC.DSC must contain at least one. When no engine
                // is loaded, a signed or approved report keeps the peripheral active only for a
                // newly added report row.
                if (aDSC.DSC.ppsDetail.PPS[0].STATUS_KEY == GUIConfiguration.getInstance().ApprovedStatusKey ||
                    aDSC.DSC.ppsDetail.PPS[0].STATUS_KEY == GUIConfiguration.getInstance().SignLevel)
                {
                    if (mSpeechMagic == null && mPeripheralControl != null && ReportingModeHelper.ReportingConnectToSpeechMikeOnLoad())
                    {
                        if (aDSC.DSC != null && aDSC.DSC.reportDetail != null && aDSC.DSC.reportDetail.REPORT.Count > 0 && aDSC.DSC.reportDetail.REPORT[0].RowState == DataRowState.Added)
                            mPeripheralControl.activate();
                        else
                            mPeripheralControl.deactivate();
                    }
                }
                else
                {
                    if (mPeripheralControl != null && ReportingModeHelper.ReportingConnectToSpeechMikeOnLoad())
                        mPeripheralControl.activate();
                }

                if (aDSC.DSC != null && aDSC.DSC.reportDetail != null && aDSC.DSC.reportDetail.REPORT.Count > 0 &&
                    (aDSC.DSC.ppsDetail.PPS[0].STATUS_KEY == GUIConfiguration.getInstance().ApprovedStatusKey ||
                    aDSC.DSC.ppsDetail.PPS[0].STATUS_KEY == GUIConfiguration.getInstance().SignLevel))
                {
                    if (mSpeechMagic != null)
                        mSpeechMagic.ResetVoiceCommands();

                    ReportingHelper.getInstance().StandardReport.Enabled = false;
                    ReportingHelper.getInstance().DecisionTree.Enabled = false;
                    ReportingHelper.getInstance().AutoText.Enabled = false;
                    ReportingHelper.getInstance().Template.Enabled = false;
                }
                else
                {
                    ReportingHelper.getInstance().StandardReport.Enabled = true;
                    ReportingHelper.getInstance().DecisionTree.Enabled = true;
                    ReportingHelper.getInstance().AutoText.Enabled = true;
                    ReportingHelper.getInstance().Template.Enabled = true;
                }

                // A speech-backed recorder gets the dictation recognizer; a recorder on the other
                // back end gets commands only.
                if (mSpeechMagic != null)
                {
                    if (aDictationControl.recordingSystem is speechMagicInterface) ChangeRecognizer(Recognizer.Dictation);
                    if (aDictationControl.recordingSystem is PhilipsRecordingSystem) ChangeRecognizer(Recognizer.Command);
                }

                if (mReportingFiles.Count > 0)
                {
                    List<decimal> wStudyCodeKeys = ReportingHelper.getInstance().GetStudiesList(aDSC);

                    // The same report selected again keeps its recorder and reporting system; only
                    // the panels, the template selector and the grammar are refreshed.
                    if (mReportingFile != null && mReportingFile.mAlias == aAlias)
                    {
                        ReportingHelper.getInstance().StudyCodeKeys = wStudyCodeKeys;
                        ReportingHelper.getInstance().setDictationControl(mCurrentSoundRecorder.SoundRecorderUI);
                        ReportingHelper.getInstance().AutoText.Populate(wStudyCodeKeys);
                        ReportingHelper.getInstance().DecisionTree.Populate(wStudyCodeKeys);
                        ReportingHelper.getInstance().StandardReport.Populate(wStudyCodeKeys);

                        // The template list depends on the report format: LEGACY.RTF and
                        // INBOUND_ORU.RTF have their own document types, and any other format is
                        // treated as a diagnostic report.
                        if (aDSC.DSC.reportDetail != null && aDSC.DSC.reportDetail.REPORT.Count > 0 && aDSC.DSC.reportDetail.REPORT[0].FORMAT == "LEGACY.RTF")
                        {
                            ReportingHelper.getInstance().RPTTemplateSelector.Populate(aDSC, GUIConfiguration.getInstance().DocumentTypeLegacyReport);
                        }
                        else if (aDSC.DSC.reportDetail != null && aDSC.DSC.reportDetail.REPORT.Count > 0 && aDSC.DSC.reportDetail.REPORT[0].FORMAT == "INBOUND_ORU.RTF")
                        {
                            ReportingHelper.getInstance().RPTTemplateSelector.Populate(aDSC, GUIConfiguration.getInstance().DocumentTypeInboundORUReport);
                        }
                        else
                        {
                            ReportingHelper.getInstance().RPTTemplateSelector.Populate(aDSC, GUIConfiguration.getInstance().DocumentTypeDiagnosticReport);
                        }
                        ReportingHelper.getInstance().LoadGrammarForm();

                        SetActiveReportCompleteEvent();
                        return;
                    }

                    // Recording on the previous document is stopped before the recorder is
                    // replaced.
                    if (mCurrentSoundRecorder != null && !mCurrentSoundRecorder.isStopped)
                    {
                        mCurrentSoundRecorder.stop();
                    }

                    // If the alias isn't registered, mReportingFile keeps referring to the
                    // previous file.
                    if (mReportingFiles.ContainsKey(aAlias))
                    {
                        mReportingFile = mReportingFiles[aAlias];
                    }
                    Logger.Log(100453m, aAlias + " Mode:" + reportingMode.ToString());

                    mCurrentSoundRecorder = aDictationControl;
                    // Assigned through the property, so the engine is stopped and re-pointed when
                    // the document changes.
                    ReportingSystem = aReportingSystem;

                    ReportingHelper.getInstance().setDictationControl(mCurrentSoundRecorder.SoundRecorderUI);
                    ReportingHelper.getInstance().setPatientKey(aDSC);

                    if (aDSC.DSC.reportDetail != null && aDSC.DSC.reportDetail.REPORT.Count > 0 && aDSC.DSC.reportDetail.REPORT[0].FORMAT == "LEGACY.RTF")
                    {
                        ReportingHelper.getInstance().RPTTemplateSelector.Populate(aDSC, GUIConfiguration.getInstance().DocumentTypeLegacyReport);
                    }
                    else if (aDSC.DSC.reportDetail != null && aDSC.DSC.reportDetail.REPORT.Count > 0 && aDSC.DSC.reportDetail.REPORT[0].FORMAT == "INBOUND_ORU.RTF")
                    {
                        ReportingHelper.getInstance().RPTTemplateSelector.Populate(aDSC, GUIConfiguration.getInstance().DocumentTypeInboundORUReport);
                    }
                    else
                    {
                        ReportingHelper.getInstance().RPTTemplateSelector.Populate(aDSC, GUIConfiguration.getInstance().DocumentTypeDiagnosticReport);
                    }


                    // Reloading autotext, normals and the decision tree is skipped when
                    // ScrambledEquals reports the study code lists equal. Otherwise voice commands
                    // are reset before the new set loads.
                    if (!ListHelper.ScrambledEquals(ReportingHelper.getInstance().StudyCodeKeys, wStudyCodeKeys))
                    {

                        ReportingHelper.getInstance().StudyCodeKeys = wStudyCodeKeys;

                        if (reportingMode == ReportingMode.PHILIPS_SPEECH && mSpeechMagic != null)
                        {
                            mSpeechMagic.ResetVoiceCommands();
                        }
                        Stopwatch st = new Stopwatch();
                        st.Start();
                        ReportingHelper.getInstance().AutoText.Populate(wStudyCodeKeys);
                        ReportingHelper.getInstance().StandardReport.Populate(wStudyCodeKeys);
                        ReportingHelper.getInstance().DecisionTree.Populate(wStudyCodeKeys);
                        Console.WriteLine("Load AutoTexts, Normals and Decision Tree in WP:" + st.ElapsedMilliseconds);
                        LoadGrammarForm(mGrammarForm);
                    }

                    if (SetActiveReportCompleteEvent != null)
                        SetActiveReportCompleteEvent();
                }
            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog",
                    "Thread ID: " + Thread.CurrentThread.ManagedThreadId +
                    " ReportingDirector SetActiveDocument finished and took: " + sw.ElapsedMilliseconds);

                sw.Stop();
                sw = null;
            }

        }

        /// <summary>
        /// Loads the autotext and standard report node collections into their trees and logs each
        /// step's time. The stopwatch is reset between the steps so each one is measured on its
        /// own.
        /// </summary>
        public void TreeBaseDrawObjects()
        {
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " ReportingDirector TreeBaseDrawObjects - AutoText.LoadNodesCollectionToTreestarted started");

            var sw = new Stopwatch();
            sw.Start();
            ReportingHelper.getInstance().AutoText.LoadNodesCollectionToTree(); 
            PerformanceLogger.Log("CD - PerformanceLog",
                "Thread ID: " + Thread.CurrentThread.ManagedThreadId +
                " ReportingDirector TreeBaseDrawObjects - AutoText.LoadNodesCollectionToTreestarted finished and took: " + sw.ElapsedMilliseconds);
            sw.Stop();
            sw.Reset();


            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " ReportingDirector TreeBaseDrawObjects - StandardReport.LoadNodesCollectionToTreestarted started");
            sw.Start();
            ReportingHelper.getInstance().StandardReport.LoadNodesCollectionToTree();
            PerformanceLogger.Log("CD - PerformanceLog",
                "Thread ID: " + Thread.CurrentThread.ManagedThreadId +
                " ReportingDirector TreeBaseDrawObjects - StandardReport.LoadNodesCollectionToTreestarted finished and took: " + sw.ElapsedMilliseconds);
            sw.Stop();
            sw = null;
		}
		/// <summary>
		/// Returns an empty list rather than null when no document or map is present.
		/// </summary>
		public List<JumpPointField> GetJumpPoints()
		{
			if(mReportingSystem != null && mReportingSystem.DocumentMap != null)return mReportingSystem.DocumentMap.JumpPoints;
			else return new List<JumpPointField>();
		}

		/// <summary>
		/// Returns an empty string when the cursor isn't in a field; an active reporting system is
		/// required.
		/// </summary>
		public string GetCurrentSection()
		{
			Field wField = mReportingSystem.GetCurrentField();
			if(wField != null)return wField.Id;
			return "";
		}

		public void UpdateVoiceCommand(object aDataRow, bool aRemove)
		{
			UpdateVoiceCommand(aDataRow, aRemove, false, "");
		}

		/// <summary>
		/// Adds or, with aRemove, removes one autotext's voice command in the engine. Only rows
		/// whose runtime type name is AUTO_TEXTRow and that have a phonetic are used. Other rows,
		/// or a missing engine, only log the time. Rows owned by another person are skipped; a null
		/// owner counts as 0, which is accepted like the user's own.
		/// </summary>
		public void UpdateVoiceCommand(object aDataRow, bool aRemove, bool bCompleteSetCategoriesImmediately ,string strCategory)
		{
			int iStart = Environment.TickCount;
			PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " ReportingDirector UpdateVoiceCommand started ");
			
			// One row of four columns, in the order CreateAutoTextCommands receives them: name,
			// key, phonetic, then type key.
			string[,] lValues = new string[1,4];
			if(aDataRow.GetType().Name == "AUTO_TEXTRow")
			{
				if(mSpeechMagic != null && !((AUTO_TEXTRow)aDataRow).IsPHONETICNull())
				{
					decimal lOwner = ((AUTO_TEXTRow)aDataRow).IsOWNER_PERSON_KEYNull()?0:((AUTO_TEXTRow)aDataRow).OWNER_PERSON_KEY;
					if (lOwner != UserContext.getInstance().userPersonKey && lOwner != 0) 
					{
						return;
					}

					lValues[0,0] = ((AUTO_TEXTRow)aDataRow).NAME;
					lValues[0,1] = ((AUTO_TEXTRow)aDataRow).AUTO_TEXT_KEY.ToString();
					lValues[0,2] = ((AUTO_TEXTRow)aDataRow).PHONETIC;
					lValues[0,3] = ((AUTO_TEXTRow)aDataRow).AUTO_TEXT_TYPE_KEY.ToString();

					mSpeechMagic.CreateAutoTextCommands(lValues, aRemove, lOwner);
					
					// With the flag off, no category is set here;
					// CompleteVoiceCommandsSetCategories does that in a separate call.
					if (bCompleteSetCategoriesImmediately)
					{
						mSpeechMagic.SetAutoTextCommandsCategories(strCategory);
					}
				}
			}

			int iEnd = Environment.TickCount; 

			PerformanceLogger.Log("CD - PerformanceLog", string.Format("Thread ID: {0} ReportingDirector UpdateVoiceCommand finished and took: {1}", Thread.CurrentThread.ManagedThreadId, (iEnd - iStart)));			
		}

		public void CompleteVoiceCommandsSetCategories(string strCategory)
		{
			if (mSpeechMagic != null)
			{
				mSpeechMagic.SetAutoTextCommandsCategories(strCategory);				
			}
		}

		/// <summary>
		/// Detaches the mic reactivation handlers, cleans up the engine and deactivates the
		/// peripheral. It then deletes temp files matching R* with the extensions
		/// RemoveReportingFiles handles. The engine reference itself is kept; ResetSpeechMagic is
		/// the method that clears it.
		/// </summary>
		public void CleanUp()
		{
			if(mSpeechMagic != null) 
			{
				mSpeechMagic.OnSpeechAccuracyTrainerEnd -= ActivateMic;
				mSpeechMagic.OnPersonalLexiconManagerEnd -= ActivateMic;
				mSpeechMagic.CleanUp();
			}

            try
            {
                mPeripheralControl.deactivate();
		    // On users with minimum user rights a security exception here is raised
            }
            catch
            {
            }

			RemoveReportingFiles("", "R", "*");
		}
		/// <summary>
		/// Runs only while the command recognizer is active: the document is marked as an addendum,
		/// and in PHILIPS_SPEECH mode dictation is switched on.
		/// </summary>
		public void ToggleRecognizerOnAddendum()
		{
			//Add markup part
			if(mSpeechMagic != null)
			{
				if(mSpeechMagic.ActiveRecognizer == Recognizer.Command)
				{
					mSpeechMagic.MarkDocumentAsAddendum();

					if(mRecordingMode == ReportingMode.PHILIPS_SPEECH)ChangeRecognizer(Recognizer.Dictation);
				}
			}
		}
		
		#region events from cache when any lookup was changed
		/// <summary>
		/// Matches the changed lookup names against the upper-cased dataset names of the autotext
		/// and standard report sets. Either change resets voice commands, repopulates both panels
		/// and reloads the grammar; if both changed, all of that runs twice.
		/// </summary>
		public void ReportingDirector_LookupTableChanged(List<string> lookups)
		{
			if (ReportingHelper.getInstance().AutoText != null && ReportingHelper.getInstance().AutoText.mDSAutoTextAll != null)
			{
				if (lookups.Contains(ReportingHelper.getInstance().AutoText.mDSAutoTextAll.DataSetName.ToUpper()))
				{
					if (mSpeechMagic != null) {
						mSpeechMagic.ResetVoiceCommands();
					}

					// UI
					ReportingHelper.getInstance().StandardReport.Repopulate();
					ReportingHelper.getInstance().AutoText.Repopulate();

					LoadGrammarForm(mGrammarForm);
				}
			}

			if (ReportingHelper.getInstance().StandardReport != null && ReportingHelper.getInstance().StandardReport.mDSStandardReportAll != null)
			{
				if (lookups.Contains(ReportingHelper.getInstance().StandardReport.mDSStandardReportAll.DataSetName.ToUpper()))
				{
					if (mSpeechMagic != null) {
						mSpeechMagic.ResetVoiceCommands();
					}

					// UI
					ReportingHelper.getInstance().StandardReport.Repopulate();
					ReportingHelper.getInstance().AutoText.Repopulate();

					LoadGrammarForm(mGrammarForm);
				}
			}
		}
		#endregion

		#region Private Methods (subscribeToEvents, DoSendKeys etc.)

		/// <summary>
		/// Registers each handler with EventHelper by source type and event name.
		/// InitializeReportingControl calls this only right after it opens a device whose deviceID
		/// was 0.
		/// </summary>
		internal void subscribeToEvents()
		{
			EventHelper.RegisterEvent(typeof(PeripheralControl), "OnFFwd_Pressed", new EventHandler(DoFFPressed));
			EventHelper.RegisterEvent(typeof(PeripheralControl), "OnFFwd_Released", new EventHandler(DoFFReleased));
			EventHelper.RegisterEvent(typeof(PeripheralControl), "OnFRwd_Pressed", new EventHandler(DoRWPressed));
			EventHelper.RegisterEvent(typeof(PeripheralControl), "OnFRwd_Released", new EventHandler(DoRWReleased));
			EventHelper.RegisterEvent(typeof(PeripheralControl), "OnPlay_Pressed", new EventHandler(DoPlayPressed));
			EventHelper.RegisterEvent(typeof(PeripheralControl), "OnToggle_Pressed", new EventHandler(DoTogglePressed));

			EventHelper.RegisterEvent(typeof(speechMagicInterface), "ShowReportEvent", new EventHandler(DoShowReport));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "ShowDataWindowEvent", new EventHandler(DoShowDataWindow));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "SignReportEvent", new EventHandler(DoSignReport));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "SignNextReportEvent", new EventHandler(DoSignNextReport));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "SignOneReportEvent", new EventHandler(DoSignOneReport));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "SignOneNextReportEvent", new EventHandler(DoSignOneNextReport));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "SignTwoReportEvent", new EventHandler(DoSignTwoReport));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "SignTwoNextReportEvent", new EventHandler(DoSignTwoNextReport));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "SignThreeReportEvent", new EventHandler(DoSignThreeReport));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "SignThreeNextReportEvent", new EventHandler(DoSignThreeNextReport));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "WCISEvent", new EventHandler(DoWCIS));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "RecognizerChangedEvent", new StringEventHandler(DoRecognizerChanged));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "SendKeysEvent", new StringEventHandler(DoSendKeys));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "DiagnoseEvent", new EventHandler(DoDiagnose));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "ExamDoneWorklistEvent", new EventHandler(DoExamDoneWorklist));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "TranscribedWorklistEvent", new EventHandler(DoTranscribedWorklist));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "ScheduledWorklistEvent", new EventHandler(DoScheduledWorklist));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "OrderedWorklistEvent", new EventHandler(DoOrderedWorklist));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "CancelReportEvent", new EventHandler(DoCancelReport));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "ApplyReportEvent", new EventHandler(DoApplyReport));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "OKReportEvent", new EventHandler(DoOKReport));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "AddendReportEvent", new EventHandler(DoAddendReport));

			EventHelper.RegisterEvent(typeof(speechMagicInterface), "AudioWizardCompleteEvent", new EventHandler(DoAudioWizardComplete));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "ShowPreviewEvent", new StringEventHandler(DoShowPreview));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "ShowCommandEvent", new StringEventHandler(DoShowCommand));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "AudioErrorThresholdExceededEvent", new EventHandler(DoAudioErrorThresholdExceeded));

			EventHelper.RegisterEvent(typeof(speechMagicInterface), "RaiseErrorEvent", new StringEventHandler(DoRaiseError));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "RaiseWarningEvent", new StringEventHandler(DoRaiseWarning));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "StartAudioWizardEvent", new EventHandler(DoStartAudioWizard));

			EventHelper.RegisterEvent(typeof(speechMagicInterface), "DictatedReportEvent", new EventHandler(DoDictatedReport));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "DictatedNextEvent", new EventHandler(DoDictatedNext));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "NextReportEvent", new EventHandler(DoNextReport));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "PreviousReportEvent", new EventHandler(DoPreviousReport));
            EventHelper.RegisterEvent(typeof(speechMagicInterface), "DictatedWorklistEvent", new EventHandler(DoDictatedWorklist));

			EventHelper.RegisterEvent(typeof(speechMagicInterface), "ReportingHelperEvent", new EventHandler(DoReportingHelper));

			EventHelper.RegisterEvent(typeof(speechMagicInterface), "InsertImagesEvent", new EventHandler(DoInsertImages));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "MoveToFieldEvent", new BooleanEventHandler(MoveToField));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "MoveToNamedFieldEvent", new StringEventHandler(MoveToNamedFieldEvent));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "MoveToEndEvent", new EventHandler(MoveToEndOfField));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "MoveToStartOfFieldEvent", new EventHandler(MoveToStartOfField));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "MoveToNextEndEvent", new EventHandler(MoveToNextEndOfField));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "DeleteFieldEvent", new EventHandler(DeleteField));
			EventHelper.RegisterEvent(typeof(WordProxy), "VoiceEnabledJumpPointInserted", new Action<string, string, string[], string, object, string>(InsertJumpPoint));

			EventHelper.RegisterEvent(typeof(speechMagicInterface), "BeforeRecording", new EventHandler(DoBeforeRecording));
			EventHelper.RegisterEvent(typeof(speechMagicInterface), "BeforeStopRecording", new EventHandler(DoBeforeStopRecording));

			EventHelper.RegisterEvent(typeof(IRecordingSystem), "OnSetVolume", new IRecordingSystem.SetVolumeEventHandler(DoSetVolume));
			EventHelper.RegisterEvent(typeof(IRecordingSystem), "OnToneChange", new IRecordingSystem.Int16EventHandler(RecordingSystem_OnToneChange));
			EventHelper.RegisterEvent(typeof(IRecordingSystem), "OnPlaybackSpeedChange", new IRecordingSystem.Int16EventHandler(RecordingSystem_OnPlaybackSpeedChange));			
			EventHelper.RegisterEvent(typeof(IRecordingSystem), "ActivateDictationComplete", new EventHandler(RecordingSystem_ActivateDictationComplete));
			EventHelper.RegisterEvent(typeof(IRecordingSystem), "OnWindingSpeedChange", new IRecordingSystem.Int16EventHandler(RecordingSystem_OnWindingSpeedChange));
		}

		#region Public Events

		/// <summary>
		/// The events are static, so a subscription outlives any particular use of the instance and
		/// stays until it is removed.
		/// </summary>
		public static event StringEventHandler SendKeysEvent;
		public static event EventHandler DiagnoseEvent;

		public static event StringEventHandler ShowPreviewEvent;
		public static event StringEventHandler ShowCommandEvent;

		public static event StringEventHandler RecognizerChangedEvent;
		public static event EventHandler WCISEvent;

		public static event IRecordingSystem.SetVolumeEventHandler SetVolumeEvent;
		public static event IntEventHandler OnToneChange;
		public static event IntEventHandler OnPlaybackSpeedChange;
		public static event IntEventHandler OnWindingSpeedChanged;

		public static event StringEventHandler RaiseWarningEvent;
		public static event StringEventHandler RaiseErrorEvent;

		public static event EventHandler ShowReportEvent;
		public static event EventHandler SignReportEvent;
		public static event EventHandler SignNextReportEvent;
		public static event EventHandler SignOneReportEvent;
		public static event EventHandler SignOneNextReportEvent;
		public static event EventHandler SignTwoReportEvent;
		public static event EventHandler SignTwoNextReportEvent;
		public static event EventHandler SignThreeReportEvent;
		public static event EventHandler SignThreeNextReportEvent;

		public static event EventHandler ExamDoneWorklistEvent;
		public static event EventHandler TranscribedWorklistEvent;
		public static event EventHandler ScheduledWorklistEvent;
		public static event EventHandler OrderedWorklistEvent;
		public static event EventHandler DictatedWorklistEvent;
		public static event EventHandler CancelReportEvent;
		public static event EventHandler ApplyReportEvent;
		public static event EventHandler OKReportEvent;
		public static event EventHandler AddendReportEvent;

		public static event EventHandler ShowDataWindowEvent;
		public static event EventHandler AudioWizardCompleteEvent;

		public static event EventHandler PlayPressedEvent;
		public static event EventHandler FFPressedEvent;
		public static event EventHandler FFReleasedEvent;
		public static event EventHandler RWPressedEvent;
		public static event EventHandler RWReleasedEvent;
		public static event EventHandler TogglePressedEvent;

		/// <summary>
		/// Raised at the start of InitializeReportingControl and on each UpdateUserEditMode once
		/// reporting is initialized.
		/// </summary>
		public static event EventHandler SetReportingControlEvent;

		/// <summary>
		/// InsertAutoText passes the file path and the override flag as text, plus "true" when the
		/// engine has already inserted the file.
		/// </summary>
		public static event StringArrayEventHandler InsertAutoTextEvent;
		public static event StringEventHandler InsertNormalEvent;
		public static event StringEventHandler InsertTemplateEvent;
		public static event VoidEventHandler InsertNormalCompletedEvent;
		public static event VoidEventHandler InsertTemplateCompletedEvent;
		public static event VoidEventHandler InsertAutoTextCompleteEvent;
		public static event VoidEventHandler SetActiveReportCompleteEvent;

		public static event VoidEventHandler CloseReportCompleteEvent;
		
		public static event EventHandler NextReportEvent;
		public static event EventHandler DictatedReportEvent;
		public static event EventHandler DictatedNextEvent;
		public static event EventHandler PreviousReportEvent;
		public static event EventHandler ReportingHelperEvent;
		public static event EventHandler InsertImagesEvent;

		public static event EventHandler BeforeRecording;
		public static event EventHandler BeforeStopRecording;

		#endregion

		#region Private EventHandlers

		/// <summary>
		/// This and the other Do* relays forward a source event to the matching static event, but
		/// only when that event has subscribers.
		/// </summary>
		private void DoSendKeys(string e)
		{
			if (SendKeysEvent != null)
			{
				SendKeysEvent (e);
			}
		}
		private void DoShowReport (object sender, EventArgs e)
		{
			if (ShowReportEvent != null)
			{
				ShowReportEvent (sender, e);
			}
		}
		private void DoShowDataWindow (object sender, EventArgs e)
		{
			if (ShowDataWindowEvent != null)
			{
				ShowDataWindowEvent (sender, e);
			}
		}
		private void DoSignReport (object sender, EventArgs e)
		{
			if (SignReportEvent != null)
			{
				SignReportEvent (sender, e);
			}
		}
		private void DoSignNextReport (object sender, EventArgs e)
		{
			if (SignNextReportEvent != null)
			{
				SignNextReportEvent (sender, e);
			}
		}

		private void DoSignOneReport (object sender, EventArgs e)
		{
			if (SignOneReportEvent != null)
			{
				SignOneReportEvent (sender, e);
			}
		}

		private void DoSignOneNextReport (object sender, EventArgs e)
		{
			if (SignOneNextReportEvent != null)
			{
				SignOneNextReportEvent (sender, e);
			}
		}

		private void DoSignTwoReport (object sender, EventArgs e)
		{
			if (SignTwoReportEvent != null)
			{
				SignTwoReportEvent (sender, e);
			}
		}

		private void DoSignTwoNextReport (object sender, EventArgs e)
		{
			if (SignTwoNextReportEvent != null)
			{
				SignTwoNextReportEvent (sender, e);
			}
		}

		private void DoSignThreeReport (object sender, EventArgs e)
		{
			if (SignThreeReportEvent != null)
			{
				SignThreeReportEvent (sender, e);
			}
		}

		private void DoSignThreeNextReport (object sender, EventArgs e)
		{
			if (SignThreeNextReportEvent != null)
			{
				SignThreeNextReportEvent (sender, e);
			}
		}

		private void DoWCIS (object sender, EventArgs e)
		{
			if (WCISEvent != null)
			{
				WCISEvent (sender, e);
			}
		}

		/// <summary>
		/// Engine notifications may arrive on another thread, so they are re-posted with
		/// BeginInvoke and RecognizerChangedEvent runs on this control's thread.
		/// </summary>
		delegate void DoRecognizerChangedCallback(string e);
		private void DoRecognizerChanged(string e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new DoRecognizerChangedCallback(DoRecognizerChanged), new object[]{e});
			}
			else
			{
				if (RecognizerChangedEvent != null)
				{
					RecognizerChangedEvent (e);
				}
			}
		}
		private void DoDiagnose (object sender, EventArgs e)
		{
			if (DiagnoseEvent != null)
			{
				DiagnoseEvent (sender, e);
			}
		}

		private void DoExamDoneWorklist(object sender, EventArgs e)
		{
			if (ExamDoneWorklistEvent != null)
			{
				ExamDoneWorklistEvent(sender, e);
			}
		}

		private void DoTranscribedWorklist(object sender, EventArgs e)
		{
			if (TranscribedWorklistEvent != null)
			{
				TranscribedWorklistEvent(sender, e);
			}
		}

		private void DoScheduledWorklist(object sender, EventArgs e)
		{
			if (ScheduledWorklistEvent != null)
			{
				ScheduledWorklistEvent(sender, e);
			}
		}

		private void DoOrderedWorklist(object sender, EventArgs e)
		{
			if (OrderedWorklistEvent != null)
			{
				OrderedWorklistEvent(sender, e);
			}
		}

		private void DoDictatedWorklist(object sender, EventArgs e)
		{
			if (DictatedWorklistEvent != null)
			{
				DictatedWorklistEvent(sender, e);
			}
		}

		private void DoCancelReport(object sender, EventArgs e)
		{
			if (CancelReportEvent != null)
			{
				CancelReportEvent(sender, e);
			}
		}

		private void DoApplyReport(object sender, EventArgs e)
		{
			if (ApplyReportEvent != null)
			{
				ApplyReportEvent(sender, e);
			}
		}

		private void DoOKReport(object sender, EventArgs e)
		{
			if (OKReportEvent != null)
			{
				OKReportEvent(sender, e);
			}
		}

		private void DoAddendReport(object sender, EventArgs e)
		{
			if (AddendReportEvent != null)
			{
				AddendReportEvent(sender, e);
			}
		}


		private void DoShowPreview(string e)
		{
			if (ShowPreviewEvent != null)
			{
				ShowPreviewEvent(e);
			}
		}

		delegate void DoAudioWizardCompleteCallback(object sender, EventArgs e);
		/// <summary>
		/// Marshalled the same way as DoRecognizerChanged. The peripheral is reactivated before
		/// subscribers hear that the wizard finished.
		/// </summary>
		private void DoAudioWizardComplete(object sender, EventArgs e)
		{
			if (InvokeRequired)
			{
				BeginInvoke(new DoAudioWizardCompleteCallback(DoAudioWizardComplete), new object[]{sender, e});
				return;
			}
			mPeripheralControl.activate();
			if (AudioWizardCompleteEvent != null)
			{
				AudioWizardCompleteEvent(sender, e);
			}
		}
		private void DoShowCommand(string e)
		{
			if (ShowCommandEvent != null)
			{
				ShowCommandEvent(e);
			}
		}

		/// <summary>
		/// Restarts the audio wizard on the current recorder whenever mAutoStartAudioWizard is set,
		/// which it is by default.
		/// </summary>
		private void DoAudioErrorThresholdExceeded(object sender, EventArgs e)
		{
			if(mAutoStartAudioWizard)
			{
				mCurrentSoundRecorder.recordingSystem.StartAudioWizard();
			}
		}

		private void DoSetVolume(int a, int b)
		{
			if (SetVolumeEvent != null)
			{
				SetVolumeEvent(a, b);
			}
		}

		private void DoRaiseError(string s)
		{
			if (RaiseErrorEvent != null)
			{
				RaiseErrorEvent(s);
			}
		}

		private void DoRaiseWarning(string s)
		{
			if (RaiseWarningEvent != null)
			{
				RaiseWarningEvent(s);
			}
		}

		private void DoStartAudioWizard(object sender, EventArgs e)
		{
			mSpeechMagic.StartAudioWizard();
		}

		private void DoNextReport(object sender, EventArgs e)
		{
			if (NextReportEvent != null)
				NextReportEvent(sender, e);
		}

		private void DoDictatedReport(object sender, EventArgs e)
		{
			if (DictatedReportEvent != null)
				DictatedReportEvent(sender, e);
		}

		private void DoDictatedNext(object sender, EventArgs e)
		{
			if (DictatedNextEvent != null)
				DictatedNextEvent(sender, e);
		}

		private void DoPreviousReport(object sender, EventArgs e)
		{
			if (PreviousReportEvent != null)
				PreviousReportEvent(sender, e);
		}

		/// <summary>
		/// The ShowReportHelper preference is toggled and saved only when a subscriber exists.
		/// Saving follows SaveUserPreferencesWhenChanged, which defaults to true.
		/// </summary>
		private void DoReportingHelper(object sender, EventArgs e)
		{
			if (ReportingHelperEvent != null)
			{
				UserPreferenceContainer.getInstance().ShowReportHelper = !UserPreferenceContainer.getInstance().ShowReportHelper;
				if (GUIConfiguration.getInstance().getBoolean("SaveUserPreferencesWhenChanged", true))
					UserPreferenceContainer.getInstance().saveUserPreferences(true);

				ReportingHelperEvent(sender, e);
			}
		}

		private void DoInsertImages(object sender, EventArgs e)
		{
			if (InsertImagesEvent != null)
				InsertImagesEvent(sender, e);
		}

		public void DoInsertAutoTextCompleteEvent()
		{
			if (InsertAutoTextCompleteEvent != null)
				InsertAutoTextCompleteEvent();
		}

		private void DoBeforeRecording(object sender, EventArgs e)
		{
			if (BeforeRecording != null)
			{ 
				BeforeRecording(sender, e);
			}
		}

		private void DoBeforeStopRecording(object sender, EventArgs e)
		{
			if (BeforeStopRecording != null)
			{ 
				BeforeStopRecording(sender, e);
			}
		}

		/// <summary>
		/// In worklist mode, a play press with the record LED not flashing raises DiagnoseEvent.
		/// This happens only for the engine-based peripheral control when it has no audio device or
		/// a simulated one.
		/// </summary>
		private void DoPlayPressed(object sender, EventArgs e)
		{
			if (PlayPressedEvent != null)
			{
				PlayPressedEvent(sender, e);
			}
			if(mWorkListMode)
			{
				if(mPeripheralControl.ledRecordState != LED_STATE.ON_FLASHING_OFTEN 
					&& mPeripheralControl.ledRecordState != LED_STATE.ON_FLASHING_SHORTLY)
				{
						if (mPeripheralControl is SpeechMagicPeripheralControl && (((SpeechMagicPeripheralControl)mPeripheralControl).AudioDeviceObject == null 
							|| ((SpeechMagicPeripheralControl)mPeripheralControl).AudioDeviceObject.AudioControlDeviceType == AudioControlDeviceType.Simulated))
						{
							if (DiagnoseEvent != null)
							{
								DiagnoseEvent (sender, e);
							}
						}
				}
			}
		}
		/// <summary>
		/// In worklist mode, one {DOWN} is sent at once and the repeat timer is started; the timer
		/// ticks send the rest.
		/// </summary>
		private void DoFFPressed (object sender, EventArgs e)
		{
			if (FFPressedEvent != null)
			{
				FFPressedEvent (sender, e);
			}
			if(mWorkListMode)
			{
				mScrollWorklistFF = true;
				if(mTimerSrollWorklist != null)
				{
					SendKeysEvent("{DOWN}");
					mTimerSrollWorklist.Start();
				}
			}
		}
	
		/// <summary>
		/// Stops the repeats and restores the 300 ms first delay for the next press.
		/// </summary>
		private void DoFFReleased (object sender, EventArgs e)
		{
			if (FFReleasedEvent != null)
			{
				FFReleasedEvent (sender, e);
			}
			if(mWorkListMode)
			{
				if(mTimerSrollWorklist != null)
				{
					mTimerSrollWorklist.Stop();
					mTimerSrollWorklist.Interval = 300;
				}
			}
		}

		private void DoRWPressed (object sender, EventArgs e)
		{
			if (RWPressedEvent != null)
			{
				RWPressedEvent (sender, e);
			}
			
			if(mWorkListMode)
			{
				mScrollWorklistFF = false;
				if(mTimerSrollWorklist != null)
				{
					SendKeysEvent("{UP}");
					mTimerSrollWorklist.Start();
				}
			}
		}

		private void DoRWReleased (object sender, EventArgs e)
		{
			if (RWReleasedEvent != null)
			{
				RWReleasedEvent (sender, e);
			}
			if(mWorkListMode)
			{
				if(mTimerSrollWorklist != null)
				{
					mTimerSrollWorklist.Stop();
					mTimerSrollWorklist.Interval = 300;
				}
			}
		}

		private void DoTogglePressed(object sender, EventArgs e)
		{
			if (TogglePressedEvent != null)
			{
				TogglePressedEvent(sender, e);
			}
		}

        /// <summary>
        /// The delegate is copied to a local so an unsubscribe between the null check and the call
        /// can't leave a null to invoke.
        /// </summary>
        private void RecordingSystem_OnWindingSpeedChange(short value)
		{
			IntEventHandler wOnWindingSpeedChanged = OnWindingSpeedChanged;
			if(wOnWindingSpeedChanged != null)
			{
				wOnWindingSpeedChanged(value);
			}
		}

        private void RecordingSystem_OnPlaybackSpeedChange(short value)
		{
			IntEventHandler wOnPlaybackSpeedChange = OnPlaybackSpeedChange;
			if (wOnPlaybackSpeedChange != null)
				wOnPlaybackSpeedChange(value);
		}
        private void RecordingSystem_OnToneChange(short value)
		{
			IntEventHandler wOnToneChange = OnToneChange;
			if (wOnToneChange != null)
				wOnToneChange(value);
		}

		private void RecordingSystem_ActivateDictationComplete(object sender, EventArgs e)
		{
		}
		#endregion Private EventHandlers
		#endregion Private Methods

		/// <summary>
		/// Handler for the document proxy's voice-enabled jump point event. Only the first phonetic
		/// is passed on, and null phonetics become an empty string.
		/// </summary>
		internal void InsertJumpPoint(string aName, string aGOTOName, string[] aPhonetics, string aDisplayName, object aWordDoc, string aFilePath)
		{
			if(mSpeechMagic != null)
			{
				if(aPhonetics != null) mSpeechMagic.InsertJumpPoint(aName, aGOTOName, aPhonetics[0], aDisplayName, aWordDoc, aFilePath);
				else mSpeechMagic.InsertJumpPoint(aName, aGOTOName, "", aDisplayName, aWordDoc, aFilePath);
			}
		}
		
		/// <summary>
		/// A repeated alias replaces the earlier entry. The new file records the mode in effect at
		/// registration.
		/// </summary>
		public void RegisterNewReportingFile(string aFilename, string aAlias)
		{
			ReportingFile wReportingFile = new ReportingFile(aFilename, aAlias, mRecordingMode);
			if(mReportingFiles.ContainsKey(wReportingFile.mAlias))
			{
				mReportingFiles.Remove(wReportingFile.mAlias);
			}
			mReportingFiles.Add(wReportingFile.mAlias, wReportingFile);
		}

		/// <summary>
		/// Sets mRecordingMode from the report and dictation data, then returns the matching back
		/// end, creating it on first use. Only PHILIPS and PHILIPS_SPEECH produce a back end; any
		/// other mode throws. The first PPS row is read, so one must exist.
		/// </summary>
		public IRecordingSystem ProvideRecordingSystem(DataSetContainer aDSC, ReportingMode aRM)
		{
			// No saved report (none, empty, or key -1), or an approved one, together with no
			// dictation detail: the requested mode is used.
			if ((aDSC.reportDetail == null || aDSC.reportDetail.REPORT.Count == 0 || aDSC.reportDetail.REPORT[0].REPORT_KEY == -1 || aDSC.ppsDetail.PPS[0].STATUS_KEY == GUIConfiguration.getInstance().ApprovedStatusKey) && aDSC.dictationDetail == null)
			{
				mRecordingMode = aRM;
			}
			else if ((aDSC.reportDetail == null || aDSC.reportDetail.REPORT.Count == 0 || aDSC.reportDetail.REPORT[0].REPORT_KEY == -1 ) && (aDSC.dictationDetail != null && aDSC.dictationDetail.DICTATION.Count > 0))
			{
				// Dictation rows but no saved report: plain recording without speech.
				mRecordingMode = ReportingMode.PHILIPS;
			}
			else
			{
				// From here on a saved report exists, and its key becomes ReportKey.
				ReportKey = aDSC.reportDetail.REPORT[0].REPORT_KEY;
				if (aDSC.dictationDetail != null && aDSC.dictationDetail.DICTATION.Rows.Count > 0
					&& ReportHelper.IsAllRowsDeleted(aDSC.dictationDetail.DICTATION) 
					&& aDSC.dictationDetail.RECOGNITION_SM.Rows.Count > 0 && ReportHelper.IsAllRowsDeleted(aDSC.dictationDetail.RECOGNITION_SM))
				{
					// Dictation and recognition rows exist but all of them are deleted: speech
					// mode.
					mRecordingMode = ReportingMode.PHILIPS_SPEECH;				
				}
				else if ((aDSC.dictationDetail != null && aDSC.dictationDetail.DICTATION.Rows.Count > 0) && (aDSC.dictationDetail.RECOGNITION_SM.Rows.Count == 0 || (aDSC.dictationDetail.RECOGNITION_SM.Rows.Count > 0 && ReportHelper.IsAllRowsDeleted(aDSC.dictationDetail.RECOGNITION_SM))) || aDSC.ReadOnly)
				{
					// Reached with live dictation and no live recognition rows, or with a
					// read-only container. A speech request falls back to PHILIPS with a status
					// message, unless the status is sign level or approved, directly or through
					// its core status; those keep the requested mode.
					if (aRM == ReportingMode.PHILIPS_SPEECH && aDSC.ppsDetail.PPS[0].STATUS_KEY != GUIConfiguration.getInstance().SignLevel && 
						aDSC.ppsDetail.PPS[0].STATUS_KEY != GUIConfiguration.getInstance().ApprovedStatusKey &&
						!IsCoreStatus(aDSC.ppsDetail.PPS[0].STATUS_KEY,GUIConfiguration.getInstance().SignLevel) &&
						!IsCoreStatus(aDSC.ppsDetail.PPS[0].STATUS_KEY, GUIConfiguration.getInstance().ApprovedStatusKey))
					{
						GlobalEventHandler.getInstance().FireEvent("StatusBarUpdate", 
							new StatusBarMessageArgs((int) r2Common.Code.StatusBarCode.NO_SPEECH_RECOGNITION, 
							GUIIntercept.ApplyTranslation("No Voice Recognition Detected")));
						mRecordingMode = ReportingMode.PHILIPS;
					}
					else
						mRecordingMode = aRM;
				}
				else
				{
					// Every remaining case keeps the requested mode; a speech request also reports
					// on the status bar that recognition was found.
					if (aRM == ReportingMode.PHILIPS_SPEECH)
					{
						GlobalEventHandler.getInstance().FireEvent("StatusBarUpdate", 
							new StatusBarMessageArgs((int) r2Common.Code.StatusBarCode.NO_SPEECH_RECOGNITION, 
							GUIIntercept.ApplyTranslation("Voice Recognition Detected")));
					}

					mRecordingMode = aRM;
				}
			}

			IRecordingSystem aRecordingSystem;
			switch(mRecordingMode)
			{
				case ReportingMode.PHILIPS:
				if(mPhilipsRecorder == null) mPhilipsRecorder = PhilipsRecordingSystem.getInstance();
					aRecordingSystem = mPhilipsRecorder;
					break;

				case ReportingMode.PHILIPS_SPEECH:
				if(mSpeechMagic == null) mSpeechMagic = speechMagicInterface.getInstance();
					aRecordingSystem = mSpeechMagic;
					break;

				default:
					throw new Exception("Why do we not have a recording system set up?");
			}
			return aRecordingSystem;
		}

		/// <summary>
		/// The format comes from the first report row, or from the configured default when there is
		/// none. The four known formats each get a new document proxy from WordProxyFactory; any
		/// other format, null or empty included, yields null.
		/// </summary>
		public IReportingSystem ProvideReportingSystem(ReportDetail aRD)
		{
			IReportingSystem wReportingSystem = null;

			string strReportType = "";
			if(aRD != null && aRD.REPORT.Count > 0)
			{
				strReportType = aRD.REPORT[0].FORMAT;
			}
			else
			{
				strReportType = GUIConfiguration.getInstance().ReportingType;
			}

			switch(strReportType)
			{
				case "XML":
					wReportingSystem = WordProxyInf.WordProxyFactory.CreateInstance();
					break;
			
				case "XML.1":
					wReportingSystem = WordProxyInf.WordProxyFactory.CreateInstance();
					break;

				case "LEGACY.RTF":
					wReportingSystem = WordProxyInf.WordProxyFactory.CreateInstance();
					break;

				case "INBOUND_ORU.RTF":
					wReportingSystem = WordProxyInf.WordProxyFactory.CreateInstance();
					break;

				default:
					wReportingSystem = null;
					break;
			}
            return wReportingSystem;
		}

		/// <summary>
		/// Removes the reporting files of an alias and the temporary pdf file
		/// from the temporary storage.
		/// </summary>
		/// <param name="aAlias"></param>
		public void RemoveReportingFiles(string aAlias, string searchPatternPrefix, string searchPatternPostfix)
		{
			try
			{
				// The search pattern is prefix + alias + postfix: ("42", "R", "_*") searches
				// R42_*, and CleanUp's ("", "R", "*") searches R*. Only top-level matches with the
				// .wav, .srr, .pdf or .doc extension are deleted.
				string pattern = "{0}{1}{2}";
				string fileName = string.Format(pattern, searchPatternPrefix, aAlias, searchPatternPostfix);
				// temp.pdf is found by plain string concatenation with this path, so
				// mTempStoragePath needs a trailing separator for it to be deleted.
				string[] files = Directory.GetFiles(mTempStoragePath, fileName, SearchOption.TopDirectoryOnly);

				foreach (string sFile in files) 
				{
					string strExtension = Path.GetExtension(sFile) ;
					try
					{
						switch(strExtension)
						{
							case ".wav":
								File.Delete(sFile);
								break;
			
							case ".srr":
								File.Delete(sFile);
								break;
			
							case ".pdf":
								File.Delete(sFile);
								break;
				
							case ".doc":
								File.Delete(sFile);
								break;
						}
					}
					catch(IOException exc)
					{
						// A file that can't be deleted is logged and skipped, so the remaining
						// files are still processed.
						VSDebug.WriteLine(string.Format("Report files deletion failed for: R{0} due to IO Exception: {1}", sFile, exc.Message));
					}
				}

				// remove temp.pdf file to save space
				if (File.Exists(mTempStoragePath+"temp.pdf"))
					File.Delete(mTempStoragePath+"temp.pdf");
			}
			catch(Exception e)
			{
				// Any other failure, such as an empty or missing temp path making GetFiles throw,
				// is logged and ends the cleanup.
				VSDebug.WriteLine(string.Format("Report temp.pdf deletion failed due to general Exception: {0}", e.ToString()));
			}
		}

		/// <summary>
		/// Deletes one alias's files, matched as R&lt;alias&gt;_*.
		/// </summary>
		public void RemoveReportingFiles(string aAlias)
		{
			RemoveReportingFiles(aAlias, "R", "_*");
		}

		/// <summary>
		/// Prepares aDSC for saving. In PHILIPS_SPEECH mode it aligns the recognition row with the
		/// .srr file next to aAudioFile. For a changed report row it stores the serialized document
		/// map. Dictation changes are made on a copy that then replaces aDSC.dictationDetail, and
		/// aDSC itself is returned.
		/// </summary>
		public DataSetContainer GatherSpeechReportingFilesForSave(DataSetContainer aDSC, string aAudioFile)
		{
            PerformanceLogger.Log("CD - PerformanceLog", "Thread ID: " + Thread.CurrentThread.ManagedThreadId + " ReportingDirector GatherSpeechReportingFilesForSave started");

            var sw = new Stopwatch();
            sw.Start();
            try
            {
                long wStartTicks = 0;
                if (wShowTiming)
                {
                    wStartTicks = sw.ElapsedMilliseconds;
                }

                DictationDetail wDetail = null;
                // A container without dictation data gets an empty detail when the audio file
                // exists.
                if (aDSC.dictationDetail == null && File.Exists(aAudioFile))
                {
                    aDSC.dictationDetail = new DictationDetail();
                }

                if (getInstance().reportingMode == ReportingMode.PHILIPS_SPEECH)
                {
                    if (aDSC.dictationDetail != null)
                    {
                        wDetail = (DictationDetail)aDSC.dictationDetail.Copy();
                        // Nothing is gathered unless at least one dictation row is still live.
                        if (wDetail.DICTATION.Count > 0 && !ReportHelper.IsAllRowsDeleted(wDetail.DICTATION))
                        {
                            string wSRRFile = aAudioFile;
                            // The .srr path replaces the last four characters of the audio path,
                            // so R42_1.wav becomes R42_1.srr; the audio file name needs a
                            // three-letter extension.
                            wSRRFile = wSRRFile.Substring(0, wSRRFile.Length - 4) + ".srr";
                            DictationDetail.RECOGNITION_SMRow wRecRow = null;

                            if (!File.Exists(wSRRFile))
                            {
                                // With no recognition file on disk, the live recognition row is
                                // deleted in the copy.
                                if (wDetail != null && wDetail.RECOGNITION_SM.Count > 0 &&
                                    !ReportHelper.IsAllRowsDeleted(wDetail.RECOGNITION_SM))
                                {
                                    int wIndex = ReportHelper.GetNotDeletedRowIndex(wDetail.RECOGNITION_SM);
                                    wDetail.RECOGNITION_SM[wIndex].Delete();
                                }
                            }
                            else if (File.Exists(wSRRFile) && !mIsFinalizing)
                            {
                                // Outside finalization, the live recognition row is reused or a
                                // new one is created. The index is found in the original table and
                                // applied to the copy, which holds the same rows in the same
                                // order. During finalization the file isn't read and the rows stay
                                // as they are.
                                if (wDetail.RECOGNITION_SM.Rows.Count == 0 ||
                                    (wDetail.RECOGNITION_SM.Rows.Count > 0 && ReportHelper.IsAllRowsDeleted(wDetail.RECOGNITION_SM)))
                                    wRecRow = wDetail.RECOGNITION_SM.NewRECOGNITION_SMRow();
                                else
                                {
                                    int wIndex = ReportHelper.GetNotDeletedRowIndex(aDSC.dictationDetail.RECOGNITION_SM);
                                    wRecRow = (DictationDetail.RECOGNITION_SMRow)wDetail.RECOGNITION_SM.Rows[wIndex];
                                }
                                    
                                byte[] wFile = File.ReadAllBytes(wSRRFile);
                                wRecRow.SRR_DATA = wFile;

                                // A newly created row is added to the table only after its data is
                                // set.
                                if (wDetail.RECOGNITION_SM.Rows.Count == 0 ||
                                    (wDetail.RECOGNITION_SM.Rows.Count > 0 && ReportHelper.IsAllRowsDeleted(wDetail.RECOGNITION_SM)))
                                    wDetail.RECOGNITION_SM.AddRECOGNITION_SMRow(wRecRow);
                            }

                            aDSC.dictationDetail = wDetail;
                            }
                    }
                }
                if (aDSC.reportDetail != null && aDSC.reportDetail.REPORT.Count > 0)
                {						
                    // Unchanged report rows keep their stored map. Changed ones get the current
                    // map, with the full RTF stored in it first when ReportingSaveRTFInDocumentMap
                    // is set.
                    if (!(aDSC.reportDetail.REPORT[0].RowState == DataRowState.Unchanged))
                    {
                        if (GUIConfiguration.getInstance().ReportingSaveRTFInDocumentMap)
                            mReportingSystem.DocumentMap.RTFComplete = mReportingSystem.GetRTF();

                        aDSC.reportDetail.REPORT[0].MAP = mReportingSystem.DocumentMap.Serialize();
                    }
                }
                // The finalization flag lasts for a single gather.
                mIsFinalizing = false;

                if (wShowTiming)
                {
                    Console.WriteLine(this.Name.ToUpper() + ".GatherSPeechReporting... after took:" + (sw.ElapsedMilliseconds - wStartTicks));
                }

                return aDSC;
            }
            finally
            {
                PerformanceLogger.Log("CD - PerformanceLog",
                    "Thread ID: " + Thread.CurrentThread.ManagedThreadId +
                    " ReportingDirector GatherSpeechReportingFilesForSave finished and took: " + sw.ElapsedMilliseconds);

                sw.Stop();
                sw = null;
            }
		}

		/// <summary>
		/// Only a null argument has an effect: the helper's dictation control is cleared and the
		/// peripheral is reactivated.
		/// </summary>
		public void SetActiveDocument(object p)
		{
			if(p == null)
			{
				ReportingHelper.getInstance().setDictationControl(null);
				if (mPeripheralControl != null && ReportingModeHelper.ReportingConnectToSpeechMikeOnLoad())
					mPeripheralControl.activate();		
			}
		}

        /// <summary>
        /// Marks the document unsaved when aAlias matches the current file. In speech mode it
        /// rebuilds the engine's named-field grammar and reloads the grammar form, then raises
        /// SetActiveReportCompleteEvent.
        /// </summary>
        public void NotifyOnNormalInsert(decimal aAlias)
        {
            if(ReportingSystem != null)
            {
                if (mReportingFile != null && mReportingFile.mAlias == aAlias.ToString())
                {
                    ReportingSystem.Saved = false;
                }
            }

            if(mRecordingMode == ReportingMode.PHILIPS_SPEECH && mSpeechMagic != null)
            {
                mSpeechMagic.RebuildNamedFieldGrammar();
                LoadGrammarForm(mGrammarForm);
            }
            SetActiveReportCompleteEvent();
        }

		/// <summary>
		/// In speech mode, the engine session is closed and reopened on the same alias and file.
		/// The engine is then given the reporting system again and a rebuilt named-field grammar
		/// for the document with the inserted template.
		/// </summary>
		public void NotifyOnTemplateInsert()
		{
			if(mRecordingMode == ReportingMode.PHILIPS_SPEECH && mSpeechMagic != null)
			{
				string aAlias = mCurrentSoundRecorder.alias;
				string aFile = mCurrentSoundRecorder.filename;

				mSpeechMagic.close(aAlias);
				mSpeechMagic.openNew(aFile, aAlias);

                mSpeechMagic.ReportingSystem = mReportingSystem;
				mSpeechMagic.RebuildNamedFieldGrammar();
            }
		}
        public void SetUserInput(Hashtable wUserInputs, bool ReplaceSection)
        {
            mReportingSystem.SetUserInput(wUserInputs, ReplaceSection);
        }

		/// <summary>
		/// The lookup-table handler is removed whatever the value of disposing, before the designer
		/// components are disposed.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			RISDataStore.getInstance().LookupTableChanged -= new RISDataStore.LookupTableChangedHandler(ReportingDirector_LookupTableChanged);
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Marks the document unsaved; an active reporting system is required.
		/// </summary>
		internal void PatientHistoryChanged()
		{
			mReportingSystem.Saved = false;
		}

		public void ShowDataWindow(Control aControl)
		{
			ReportingHelper.getInstance().ShowDataWindow(aControl);
		}

		#region Speech specials
		public void SpeechPostRecoveryLoading()
		{
			if(getInstance().reportingMode == ReportingMode.PHILIPS_SPEECH && mSpeechMagic != null)
			{
				mSpeechMagic.PostRecoveryLoading();
			}
		}
		public void SpeechPostFinalizationLoading(DataSetContainer aDSC)
		{
			if(getInstance().reportingMode == ReportingMode.PHILIPS_SPEECH && mSpeechMagic != null)
			{
				mSpeechMagic.PostFinalizationLoading();
			}
		}

		public void CleanWaveFile(string aSRR, string aInFile, string aOutFile)
		{
			if(mSpeechMagic != null)mSpeechMagic.CleanWaveFile(aSRR, aInFile, aOutFile);
		}
		/// <summary>
		/// Cleans up the engine, then looks for running processes with the name used here. If the
		/// first one found has no main window title, it is killed and given up to 200 ms to exit.
		/// The field is cleared so the next InitializeReport or ProvideRecordingSystem call obtains
		/// the engine through getInstance again.
		/// </summary>
		public void ResetSpeechMagic()
		{
			if(mSpeechMagic!=null)
			{
				mSpeechMagic.CleanUp();
				if(System.Diagnostics.Process.GetProcessesByName("SmIaCore").Length != 0)
				{
					System.Diagnostics.Process process = System.Diagnostics.Process.GetProcessesByName("SmIaCore")[0];
					if(process.MainWindowTitle.Length == 0)
					{
						process.Kill();
						process.WaitForExit(200);
					}
				}
				mSpeechMagic = null;
			}
		}

		/// <summary>
		/// The first call for a key builds R&lt;key&gt;_&lt;current UTC file time&gt; and caches
		/// it. Later calls return the same name until Close removes the key. For key 42 the name
		/// starts with R42_, which the R&lt;alias&gt;_* pattern of RemoveReportingFiles matches.
		/// </summary>
		public string getCachedReportingFileNameByPPSKey(decimal PPSKey)
		{
			if (!mPPSKeyToCachedReportingFileName.ContainsKey(PPSKey))
			{
				string wReportingFileName = DateTime.Now.ToFileTimeUtc().ToString();

				mPPSKeyToCachedReportingFileName.Add(PPSKey, string.Format("R{0}_{1}", PPSKey, wReportingFileName));
			}
			return mPPSKeyToCachedReportingFileName[PPSKey];
		}

		#endregion Speech specials

        #region HID
        public void ActivatePeripheralControl()
        {
            if (mPeripheralControl != null && ReportingModeHelper.ReportingConnectToSpeechMikeOnLoad())
            {
                mPeripheralControl.activate();
            }
        }
        #endregion HID
#region ScratchThat
        /// <summary>
        /// ScratchThat and UndoScratch call the engine directly, so an engine must be loaded.
        /// </summary>
        public void ScratchThat()
        {
            mSpeechMagic.ScratchThat();
        }

        public void UndoScratch()
        {
            mSpeechMagic.UndoScratch();
        }
#endregion ScratchThat
		/// <summary>
		/// True when the status row's CORE_STATUS equals decCoreStatusKey; a status without a core
		/// status gives false. The key must exist in the Status lookup table.
		/// </summary>
		private bool IsCoreStatus(decimal decStatusKey, decimal decCoreStatusKey)
		{
			Status wStatusTable = (Status)RISDataStore.getInstance().getLookupTable("Status");
			Status.STATUSRow wStatusRow = wStatusTable.STATUS.FindBySTATUS_KEY(decStatusKey);
			if(!wStatusRow.IsCORE_STATUSNull())
			{
				return wStatusRow.CORE_STATUS == decCoreStatusKey;
			}

			return false;
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		public IContainer Components
		{
			get{return components;}
		}

		private void InitializeComponent()
		{
            this.SuspendLayout();
            // 
            // reportingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Name = "reportingControl";
            this.Size = new System.Drawing.Size(468, 349);							
            this.ResumeLayout(false);
		}
		#endregion

		#region Nested classes: ReportingFile

		/// <summary>
		/// Record of one registered report: its file name, its alias (the dictionary key), the mode
		/// at registration, and a normal-report flag that starts false and is exposed through
		/// IsNormalReport.
		/// </summary>
		public class ReportingFile
		{
			public string mFileName;
			public string mAlias;
			public bool mIsNormalReport;
			public ReportingMode mReportingMode;

			public ReportingFile(string aFilename, string aAlias, ReportingMode aReportingMode)
			{
				mIsNormalReport = false;
				mReportingMode = aReportingMode;
				mFileName = aFilename;
				mAlias = aAlias;
			}
		}
		#endregion
		public enum UserMode
		{
			Author,
			Correction
		};
		/// <summary>
		/// InitializeReport handles all five modes; ProvideRecordingSystem returns a back end only
		/// for PHILIPS and PHILIPS_SPEECH.
		/// </summary>
		public enum ReportingMode
		{
			IDLE,
			MCI,
			DRAGON,
			PHILIPS_SPEECH,
			PHILIPS,
		};

		/// <summary>
		/// Used by LoadGrammarForm to re-post itself to the grammar form's thread.
		/// </summary>
		public delegate void LoadGrammarFormDelegate(GrammarForm aGrammarForm);
	}//end of class
}//end of namespace
