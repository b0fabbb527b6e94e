/*
 * Drives the reporting director the way the host does, through process-wide singletons: the
 * director, the speech engine, the dictation device and the audio device. Each test starts from a
 * reset host with reporting initialised in PHILIPS mode. A test acts on the device or the engine
 * and then checks the director's reaction in two places: the event names recorded by
 * DirectorEvents, and the log4net messages held in an in-memory appender, matched by their leading
 * id. The singletons carry state from one test to the next, so the constructor and Dispose both
 * close any registered reporting file and put changed flags back. Speech tests go through
 * StartSpeech, which initialises speech for one user, opens the sample exam and starts recording.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Devices;
using log4net.Appender;
using log4net.Config;
using log4net.Repository.Hierarchy;
using r2Common.Fields;
using Speech;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.DataWindow.DataWindowBase;
using Velneto.RISr2.Datastore.WebReference;
using Velneto.RISr2.DictationControl;
using Velneto.RISr2.mciRecodingSystem;
using Velneto.RISr2.Peripherals;
using Velneto.RISr2.PhilipsRecodingSystem;
using Velneto.RISr2.r2SmControl;
using Velneto.RISr2.ReportingController;
using Velneto.RISr2.UI.Main_Components.DataWindowViewers;
using WordHost;
using WordProxyInf;
using Xunit;
using Mode = Velneto.RISr2.ReportingController.ReportingDirector.ReportingMode;

/// <summary>The director as the host drives it: start-up, settings, the device, speech and temporary files.</summary>
public class DirectorTests : IDisposable
{
    /// <summary>
    /// A singleton, so whatever one test leaves set on it (modes, flags, an open file, its
    /// peripheral control) is what the next test starts with.
    /// </summary>
    private readonly ReportingDirector mDirector = ReportingDirector.getInstance();
    private readonly SpeechEngine mEngine = SpeechEngine.Instance;
    private readonly DictationDevice mDevice = DictationDevice.Instance;
    private readonly DirectorEvents mEvents;
    /// <summary>
    /// Collects the director's log events; Logged searches them by message prefix.
    /// </summary>
    private readonly MemoryAppender mLog = new MemoryAppender();
    /// <summary>
    /// The log4net repository of the director's assembly; mLog is attached to its root in the
    /// constructor and removed in Dispose, so appenders do not pile up over the tests.
    /// </summary>
    private readonly Hierarchy mLogs = (Hierarchy)log4net.LogManager.GetRepository(typeof(ReportingDirector).Assembly);
    /// <summary>
    /// Tests append file names straight onto this path (for example mTemp + "temp.pdf"), so it has
    /// to end with a path separator.
    /// </summary>
    private readonly string mTemp;

    public DirectorTests()
    {
        // The host is reset before its Config is read and before the director is set up from it.
        TestHost.Reset();
        mTemp = TestHost.Config.TempStoragePath;
        mEngine.CachedUsers.Clear();
        // ReportingFileAlias is "" when no file is registered; otherwise it is parsed back to the
        // key that Close takes, so "9001" becomes 9001.
        if (mDirector.ReportingFileAlias != "") mDirector.Close(decimal.Parse(mDirector.ReportingFileAlias));
        // Releases any speech session a previous test left open; ResetSpeechMagic_ReleasesSpeech
        // shows PhoneticTranscribe returning null after this call.
        mDirector.ResetSpeechMagic();
        mDirector.TempStoragePath = mTemp;
        // Reporting control first, then the PHILIPS report: the non-speech baseline every test
        // begins from.
        mDirector.InitializeReportingControl(true);
        mDirector.InitializeReport(Mode.PHILIPS);
        // The appender is attached only after the set-up above, so messages logged during set-up
        // are not captured.
        BasicConfigurator.Configure(mLogs, mLog);
        mEvents = new DirectorEvents();
    }

    public void Dispose()
    {
        // Event recording and log capture are detached before the defaults below are restored.
        mEvents.Dispose();
        mLogs.Root.RemoveAppender(mLog);
        // Puts back every flag the tests change that the constructor does not reset: worklist
        // mode, the three sync options, the fast-switch flag, engine and audio presence, device
        // connection and device kind.
        mDirector.SetWorklistMode(false);
        if (mDirector.ReportingFileAlias != "") mDirector.Close(decimal.Parse(mDirector.ReportingFileAlias));
        mDirector.SyncNewUser = mDirector.SyncAuto = mDirector.SyncOnline = true;
        mDirector.FastUserSwitchInProgress = false;
        mEngine.ServerOnline = mEngine.Installed = AudioDevice.Instance.Present = mDevice.Connected = true;
        mDevice.Kind = DeviceKind.SpeechMike;
    }

    /// <summary>
    /// True when any captured message starts with the id, e.g. Logged("100445") after a failed
    /// new-user sync.
    /// </summary>
    private bool Logged(string aId)
    {
        return mLog.GetEvents().Any(e => e.RenderedMessage.StartsWith(aId));
    }

    /// <summary>
    /// GetField returns null if the private field cannot be found, and every use below would then
    /// throw; tests read this field to inspect device settings and overwrite it in the worklist
    /// Play test.
    /// </summary>
    private static readonly FieldInfo sPeripheral = typeof(ReportingDirector).GetField("mPeripheralControl", BindingFlags.NonPublic | BindingFlags.Instance);

    /// <summary>Speech for a user, with the sample exam opened as the host does and its recorder recording.</summary>
    private SoundRecorder StartSpeech(out IReportingSystem aReport, out RISContext aContext)
    {
        // The order is speech mode, then InitializePhilips with a profile and user, then
        // InitRecognizers; only after that is the exam opened.
        mDirector.InitializeReport(Mode.PHILIPS_SPEECH);
        Assert.True(mDirector.InitializePhilips("<profile/>", "drsmith"));
        mDirector.InitRecognizers();
        SoundRecorder recorder;
        aContext = TestHost.OpenSampleExam(Mode.PHILIPS_SPEECH, out recorder, out aReport);
        // The engine ignores phrases while it is not listening, so recording is started here; the
        // set-up's events are then cleared so Raised holds only the test's own actions.
        Assert.True(recorder.record());
        mEvents.Clear();
        return recorder;
    }

    [Fact]
    public void InitializeReport_PicksTheRecordingSystemPerMode()
    {
        // MCI mode uses the mci recording system and disallows recording, but still counts as
        // initialised.
        mDirector.InitializeReport(Mode.MCI);
        Assert.IsType<mciRecordingSystem>(mDirector.SoundRecorder.recordingSystem);
        Assert.False(mDirector.SoundRecorder.allowRecording);
        Assert.True(mDirector.ReportingInitialized);

        mDirector.InitializeReport(Mode.PHILIPS);
        Assert.Same(PhilipsRecordingSystem.getInstance(), mDirector.SoundRecorder.recordingSystem);
        Assert.True(mDirector.SoundRecorder.allowRecording);

        mDirector.InitializeReport(Mode.PHILIPS_SPEECH);
        Assert.Same(speechMagicInterface.getInstance(), mDirector.SoundRecorder.recordingSystem);
        Assert.Same(ReportingHelper.getInstance().SMGrammarControl, mDirector.GrammarForm);

        // IDLE and DRAGON only log.
        mDirector.InitializeReport(Mode.IDLE);
        mDirector.InitializeReport(Mode.DRAGON);
        // Both modes write their log message, and the recording system is still the speech one set
        // before them, so neither mode replaces it.
        Assert.True(Logged("100440") && Logged("100442"));
        Assert.Same(speechMagicInterface.getInstance(), mDirector.SoundRecorder.recordingSystem);
    }

    [Fact]
    public void DependencyCheck_AsksTheSpeechEngineOnASpeechSiteOnly()
    {
        bool dictation, speech;
        mDirector.DependencyCheck(out dictation, out speech);
        // With the engine and audio present, both checks pass; with both absent, both fail.
        Assert.True(dictation && speech);
        mEngine.Installed = AudioDevice.Instance.Present = false;
        mDirector.DependencyCheck(out dictation, out speech);
        Assert.False(dictation || speech);

        mEngine.Installed = AudioDevice.Instance.Present = true;
        TestHost.SetSetting("setting", "SMEnabledSite", "false");
        mDirector.DependencyCheck(out dictation, out speech);
        // SMEnabledSite=false keeps dictation and drops speech; ExternalReportingUser=true then
        // turns off dictation as well, with the engine present.
        Assert.True(dictation && !speech);
        TestHost.SetSetting("setting", "ExternalReportingUser", "true");
        mDirector.DependencyCheck(out dictation, out speech);
        Assert.False(dictation || speech);
    }

    [Fact]
    public void InitializePhilips_FollowsTheSyncRules()
    {
        Func<bool> init = () =>
        {
            // The log is cleared on each attempt, so Logged only sees the messages of that
            // attempt.
            mLog.Clear();
            mDirector.InitializeReport(Mode.PHILIPS_SPEECH);
            return mDirector.InitializePhilips("<profile/>", "drnew");
        };
        // A user not in the cache needs a successful online sync; a failure releases speech.
        mDirector.SyncNewUser = false;
        // "drnew" is not in the engine cache (the constructor clears it), and with SyncNewUser off
        // the attempt fails and speech is released, so PhoneticTranscribe gives null.
        Assert.False(init());
        Assert.True(Logged("100445"));
        Assert.Null(mDirector.PhoneticTranscribe("chest"));
        mDirector.ReportingSystem = null;
        mDirector.SyncNewUser = true;
        // The server being offline, or online sync being turned off, also fails for an uncached
        // user.
        mEngine.ServerOnline = false;
        Assert.False(init());
        Assert.True(Logged("100448"));
        mDirector.SyncOnline = false;
        Assert.False(init());
        mDirector.SyncOnline = mEngine.ServerOnline = true;
        // A successful sync puts the user into the engine cache, so the attempts below take the
        // cached-user path.
        Assert.True(init());
        Assert.Contains("drnew", mEngine.CachedUsers);

        // A cached user goes on when the sync fails; it skips the sync without SyncAuto, or on a
        // fast user switch without SMSyncAutoOnSwitchUser (once).
        mEngine.ServerOnline = false;
        // A cached user still succeeds with the server offline, and the sync failure is logged.
        Assert.True(init());
        Assert.True(Logged("100448") && Logged("100449"));
        mDirector.SyncAuto = false;
        Assert.True(init());
        Assert.True(Logged("100447"));
        TestHost.SetSetting("setting", "SMSyncAutoOnSwitchUser", "false");
        mDirector.FastUserSwitchInProgress = true;
        Assert.True(init());
        Assert.True(Logged("100446"));
        // The fast-switch flag is used once: the director clears it after the attempt.
        Assert.False(mDirector.FastUserSwitchInProgress);
    }

    [Fact]
    public void DictationSettings_ReachTheRecorderAndTheDevice_OnceReportingIsInitialised()
    {
        PeripheralControl device = (PeripheralControl)sPeripheral.GetValue(mDirector);
        mDirector.DoubleClickSpeed = 90;
        // 90 is raised to 150 and 1500 is cut to 1000, so the device keeps the speed within
        // 150..1000.
        Assert.Equal(150, device.doubleClickSpeed);
        mDirector.DoubleClickSpeed = 1500;
        Assert.Equal(1000, device.doubleClickSpeed);
        mDirector.ConfirmRecord = true;
        mDirector.DoubleClickSeeks = mDirector.StopOnPlayReleased = mDirector.StopOnRecReleased = false;
        Assert.True(device.confirmRecord && !device.doubleClickSeeks && !device.stopOnPlayReleased && !device.stopOnRecReleased);
        // The property name is spelled as the director declares it.
        mDirector.AutoBackspaceIntreval = 700;
        mDirector.DCAllowRecording = false;
        mDirector.AcousticFeedback = false;
        SoundRecorder recorder = mDirector.SoundRecorder;
        Assert.Equal(700, recorder.AutoBackspaceIntreval);
        Assert.False(recorder.allowRecording || recorder.allowOverwritting || recorder.allowAppending);
        Assert.False(PhilipsRecordingSystem.getInstance().AcousticFeedback);
        mDirector.LeftPedalFunction = "TOGGLE";
        // With the left pedal mapped to TOGGLE, a click raises only TogglePressedEvent.
        mDevice.Click(DeviceButton.LeftPedal);
        Assert.Equal(new[] { "TogglePressedEvent" }, mEvents.Raised);

        // Speech: an author records (never over the audio) with auto punctuation.
        mDirector.DCAllowRecording = mDirector.AutoPunctuation = true;
        mDirector.InitializeReport(Mode.PHILIPS_SPEECH);
        mDirector.EditMode = ReportingDirector.UserMode.Author;
        // In speech mode an author may record and append but not overwrite, and AutoPunctuation
        // reaches the engine.
        Assert.True(recorder.allowRecording && recorder.allowAppending && !recorder.allowOverwritting);
        Assert.True(mEngine.AutoPunctuation);

        // Until reporting is initialised the settings wait; InitRecognizers applies them.
        Assert.True(mDirector.InitializePhilips("<profile/>", "drsmith"));
        // 99 is not a defined mode, so this leaves ReportingInitialized false, and new settings
        // are held until InitRecognizers applies them.
        mDirector.InitializeReport((Mode)99);
        Assert.False(mDirector.ReportingInitialized);
        mDirector.DoubleClickSpeed = 400;
        Assert.Equal(1000, device.doubleClickSpeed);
        mDirector.InitRecognizers();
        Assert.Equal(400, device.doubleClickSpeed);

        // Dispose does not restore these settings, so the test resets them itself.
        mDirector.EditMode = ReportingDirector.UserMode.Correction;
        mDirector.LeftPedalFunction = "REWIND";
        mDirector.ConfirmRecord = mDirector.AutoPunctuation = false;
        mDirector.DoubleClickSeeks = mDirector.StopOnPlayReleased = mDirector.StopOnRecReleased = mDirector.AcousticFeedback = true;
        mDirector.AutoBackspaceIntreval = 0;
    }

    [Fact]
    public void DeviceButtons_RaiseTheDirectorsEvents()
    {
        foreach (DeviceButton button in new[] { DeviceButton.Play, DeviceButton.FastForward, DeviceButton.Rewind, DeviceButton.Toggle })
            mDevice.Click(button);
        // A click is a press and a release: Play and Toggle raise only a pressed event, while fast
        // forward and rewind raise both.
        Assert.Equal(new[] { "PlayPressedEvent", "FFPressedEvent", "FFReleasedEvent", "RWPressedEvent", "RWReleasedEvent", "TogglePressedEvent" }, mEvents.Raised);
    }

    [Fact]
    public void WorklistMode_FastForwardSendsDownWhileHeld_RewindSendsUp()
    {
        mDirector.SetWorklistMode(true);
        mDevice.Press(DeviceButton.FastForward);
        // In worklist mode, pressing fast forward sends DOWN at once and repeats it while the
        // button is held.
        Assert.Equal(new[] { "FFPressedEvent", "SendKeysEvent({DOWN})" }, mEvents.Raised);
        Thread.Sleep(500);
        mDevice.Release(DeviceButton.FastForward);
        // The 200 ms pause lets a repeat already due arrive before counting; the later 400 ms
        // pause with an unchanged count shows the repeats stopped on release.
        Thread.Sleep(200);
        int held = mEvents.Raised.Count(e => e == "SendKeysEvent({DOWN})");
        Assert.True(held > 2, held.ToString());
        Thread.Sleep(400);
        Assert.Equal(held, mEvents.Raised.Count(e => e == "SendKeysEvent({DOWN})"));

        mEvents.Clear();
        mDevice.Click(DeviceButton.Rewind);
        // Rewind sends one UP per click.
        Assert.Equal(new[] { "RWPressedEvent", "SendKeysEvent({UP})", "RWReleasedEvent" }, mEvents.Raised);
    }

    [Fact]
    public void WorklistMode_PlayRaisesDiagnoseWithoutARealAudioDevice()
    {
        // The director picks its device control once per process (by PhilipsHardWareEventsHandling);
        // the speech engine's control takes its place for this test.
        PeripheralControl windows = (PeripheralControl)sPeripheral.GetValue(mDirector);
        // The speech control shares the Windows control's dictInterface, so its button events
        // reach the same director.
        using (SpeechMagicPeripheralControl speech = new SpeechMagicPeripheralControl { dictInterface = windows.dictInterface })
        {
            // Order: deactivate the Windows control, open and activate the speech control, then
            // store it in the director's field.
            windows.deactivate();
            speech.open();
            speech.activate();
            sPeripheral.SetValue(mDirector, speech);
            try
            {
                // Trace: Simulated outside worklist gives Play; Simulated in worklist gives Play
                // and Diagnose; SpeechMike with audio gives Play; SpeechMike without audio gives
                // Play and Diagnose.
                mDevice.Kind = DeviceKind.Simulated;
                mDevice.Click(DeviceButton.Play);
                mDirector.SetWorklistMode(true);
                mDevice.Click(DeviceButton.Play);
                mDevice.Kind = DeviceKind.SpeechMike;
                mDevice.Click(DeviceButton.Play);
                AudioDevice.Instance.Present = false;
                mDevice.Click(DeviceButton.Play);
                Assert.Equal(new[] { "PlayPressedEvent", "PlayPressedEvent", "DiagnoseEvent", "PlayPressedEvent", "PlayPressedEvent", "DiagnoseEvent" }, mEvents.Raised);
            }
            finally
            {
                // The Windows control is put back and reactivated even if an assertion fails;
                // audio presence and device kind are restored by Dispose.
                sPeripheral.SetValue(mDirector, windows);
                windows.activate();
            }
        }
    }

    [Fact]
    public void VoiceCommands_FromOwnAndSharedAutoTexts_NotAnotherUsers()
    {
        IReportingSystem report;
        RISContext context;
        StartSpeech(out report, out context);
        AutoText lookup = (AutoText)RISDataStore.getInstance().getLookupTable("AUTOTEXT");
        // Adding key 101 alone makes "normal chest" recognisable.
        mDirector.UpdateVoiceCommand(lookup.AUTO_TEXT.FindByAUTO_TEXT_KEY(101), true);
        Assert.True(mEngine.Recognize("normal chest"));
        // The four-argument form registers 101 and 102; 101 runs as a command inserting AT101.doc,
        // while 102's phrase only shows a preview and is typed as dictation.
        mDirector.UpdateVoiceCommand(lookup.AUTO_TEXT.FindByAUTO_TEXT_KEY(101), false, true, "AUTOTEXT");
        mDirector.UpdateVoiceCommand(lookup.AUTO_TEXT.FindByAUTO_TEXT_KEY(102), false, true, "AUTOTEXT");
        mEngine.Recognize("normal chest");
        mEngine.Recognize("no change");
        string file = TestHost.Config.ReportingAutoTextPath + "AT101.doc";
        Assert.Equal(new[] { "ShowPreviewEvent(normal chest)", "ShowCommandEvent(normal chest)", "InsertAutoTextEvent(" + file + ",False,true)", "ShowPreviewEvent(no change)" },
            mEvents.Raised);
        // The spoken auto text is typed as dictation is, after a space.
        Assert.Equal("normal chest Heart size is normal. The lungs are clear. no change", report.Document.GetText(Story.Main));
    }

    [Fact]
    public void SpokenCommandsAndChangeRecognizer_RaiseTheDirectorsEvents()
    {
        IReportingSystem report;
        RISContext context;
        SoundRecorder recorder = StartSpeech(out report, out context);
        mEngine.Recognize("sign report");
        mEngine.Recognize("press enter");
        mDirector.ChangeRecognizer("Command");
        // With only the command recognizer active, a phrase outside the grammar is not recognised.
        Assert.False(mEngine.Recognize("no acute findings"));
        Assert.Equal(new[] { "ShowCommandEvent(sign report)", "SignReportEvent", "ShowCommandEvent(press enter)", "SendKeysEvent({ENTER})", "RecognizerChangedEvent(Command)" },
            mEvents.Raised);

        // The report saved with a voice enabled jump point (not inserted in this session) and opened
        // again is reached by its phonetic right after SetActiveDocument.
        Field size = new JumpPointField { Name = "Size", NamePhonetic = "measure", DisplayText = "..." };
        // InsertField takes the field by ref; VoiceEnabled is set after insertion, so the field is
        // voice-enabled in the saved file without having been registered when it was inserted.
        report.InsertField(ref size);
        ((JumpPointField)size).VoiceEnabled = true;
        report.Save();
        mDirector.Close(9001);
        // The report is reopened with its serialised map, registered under "9001" and made active
        // again; recording is restarted because SetActiveDocument follows a Close.
        report.Open(report.FileName, null, report.DocumentMap.Serialize());
        mDirector.RegisterNewReportingFile(report.FileName, "9001");
        mDirector.SetActiveDocument("9001", recorder, report, context);
        recorder.record();
        mEngine.Recognize("go to measure");
        // The jump selects the field's display text.
        Assert.Equal("...", report.Document.GetText(report.Document.Selection));
        // One inserted as the field editor does is reached at once.
        Field width = new JumpPointField { Name = "Width", NamePhonetic = "breadth", DisplayText = "...", VoiceEnabled = true };
        report.InsertField(ref width);
        // The selection is moved to the start first, so reaching the field is visible in
        // GetCurrentSection, which returns the field's Id.
        report.Document.Select(Story.Main, 0, 0);
        mEngine.Recognize("go to breadth");
        Assert.Equal(width.Id, mDirector.GetCurrentSection());
    }

    [Fact]
    public void InsertNormal_WaitsUntilRecordingStops()
    {
        IReportingSystem report;
        RISContext context;
        SoundRecorder recorder = StartSpeech(out report, out context);
        // While recording, the insert waits; stopping raises BeforeStopRecording and then runs it,
        // and once stopped, 205 runs at once.
        mDirector.InsertNormal("202");
        Assert.Empty(mEvents.Raised);
        recorder.stop();
        mDirector.InsertNormal("205");
        Assert.Equal(new[] { "BeforeStopRecording", "InsertNormalEvent(202)", "InsertNormalCompletedEvent", "InsertNormalEvent(205)", "InsertNormalCompletedEvent" },
            mEvents.Raised);
    }

    [Fact]
    public void GatherSpeechReportingFilesForSave_TakesTheRecognitionBesideTheAudio()
    {
        IReportingSystem report;
        RISContext context;
        SoundRecorder recorder = StartSpeech(out report, out context);
        mEngine.Recognize("no acute findings");
        // Report 9002 opened (which stops this recording) and dictated, then this one again: each has its own recognition.
        SoundRecorder other;
        IReportingSystem otherReport;
        // The lambda sets the PPS key to 9002, so the second exam writes its own files.
        TestHost.OpenSampleExam(Mode.PHILIPS_SPEECH, out other, out otherReport, d => d.ppsDetail.PPS[0].PPS_KEY = 9002);
        other.record();
        mEngine.Recognize("heart normal");
        mDirector.SetActiveDocument("9001", recorder, report, context);
        // The second dictation went into 9002's .srr beside its wav, not into 9001's.
        Assert.Equal(new[] { "heart normal" }, File.ReadAllLines(Path.ChangeExtension(other.filename, ".srr")));
        DataSetContainer dsc = context.DSC;
        dsc.dictationDetail = new DictationDetail();
        // The dictation detail is given one row before gathering the recognition.
        dsc.dictationDetail.DICTATION.AddDICTATIONRow(1);
        string srr = Path.ChangeExtension(recorder.filename, ".srr");
        // The same container comes back, with one RECOGNITION_SM row holding the .srr bytes and
        // the report row holding the current map.
        Assert.Same(dsc, mDirector.GatherSpeechReportingFilesForSave(dsc, recorder.filename));
        Assert.Equal(1, dsc.dictationDetail.RECOGNITION_SM.Count);
        Assert.Equal(File.ReadAllBytes(srr), dsc.dictationDetail.RECOGNITION_SM[0].SRR_DATA);
        Assert.Equal(new[] { "no acute findings" }, File.ReadAllLines(srr));
        Assert.Equal(report.DocumentMap.Serialize(), dsc.reportDetail.REPORT[0].MAP);

        // Without the .srr the saved row is deleted; an unchanged report keeps its map.
        File.Delete(srr);
        dsc.reportDetail.REPORT[0].MAP = "stored";
        // Changes are accepted so the deletion and the unchanged map can be told apart from the
        // earlier edits.
        dsc.reportDetail.AcceptChanges();
        dsc.dictationDetail.AcceptChanges();
        mDirector.GatherSpeechReportingFilesForSave(dsc, recorder.filename);
        Assert.Equal(DataRowState.Deleted, dsc.dictationDetail.RECOGNITION_SM.Rows[0].RowState);
        Assert.Equal("stored", dsc.reportDetail.REPORT[0].MAP);
    }

    [Fact]
    public void ScratchThat_TakesBackTheLastDictation_UndoScratchPutsItBack()
    {
        IReportingSystem report;
        RISContext context;
        StartSpeech(out report, out context);
        mEngine.Recognize("no acute findings");
        mEngine.Recognize("heart normal");
        mDirector.ScratchThat();
        // ScratchThat removes the last phrase along with its separating space; UndoScratch puts
        // both back.
        Assert.Equal("no acute findings", report.Document.GetText(Story.Main));
        mDirector.UndoScratch();
        Assert.Equal("no acute findings heart normal", report.Document.GetText(Story.Main));
    }

    [Fact]
    public void ResetSpeechMagic_ReleasesSpeech()
    {
        IReportingSystem report;
        RISContext context;
        StartSpeech(out report, out context);
        Assert.NotNull(mDirector.PhoneticTranscribe("chest"));
        mDirector.ResetSpeechMagic();
        Assert.Null(mDirector.PhoneticTranscribe("chest"));
        // After the reset the engine no longer hears commands.
        Assert.False(mEngine.Recognize("sign report"));
    }

    [Fact]
    public void VolumeMeter_RelaysTheLevelOnlyWhileEnabled()
    {
        mDirector.VolumeMeterEnable(false);
        AudioDevice.Instance.SetLevel(40);
        // Disabled, a level change raises no SetVolumeEvent.
        Assert.DoesNotContain(mEvents.Raised, e => e.StartsWith("SetVolumeEvent"));
        // Enabling again, as after the start-up's subscription, still gives one event per level.
        mDirector.VolumeMeterEnable(true);
        // Enabling twice still gives one event per level, in the form (level,0).
        mDirector.VolumeMeterEnable(true);
        AudioDevice.Instance.SetLevel(40);
        AudioDevice.Instance.SetLevel(60);
        Assert.Equal(new[] { "SetVolumeEvent(40,0)", "SetVolumeEvent(60,0)" }, mEvents.Raised.Where(e => e.StartsWith("SetVolumeEvent")));
    }

    [Fact]
    public void PlaybackSpeedAndToneSliders_ReachTheRecordingSystem()
    {
        // The speed slider is searched for in nested controls; its parent holds both sliders and
        // the context menu.
        Control sliders = ReportingHelper.getInstance().Controls.Find("tbPlayBackSpeed", true).Single().Parent;
        ((TrackBar)sliders.Controls["tbPlayBackSpeed"]).Value = 80;
        ((TrackBar)sliders.Controls["trackBar2"]).Value = 30;
        PhilipsRecordingSystem philips = PhilipsRecordingSystem.getInstance();
        Assert.Equal(80, philips.PlaybackSpeed);
        Assert.Equal(30, philips.Tone);
        // Reset Values sets speed and tone back to 50, and the recording system is notified of
        // each change.
        sliders.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Reset Values").PerformClick();
        Assert.Equal(50, philips.PlaybackSpeed);
        Assert.Equal(50, philips.Tone);
        Assert.Equal(new[] { "OnPlaybackSpeedChange(80)", "OnToneChange(30)", "OnPlaybackSpeedChange(50)", "OnToneChange(50)" }, mEvents.Raised);
    }

    [Fact]
    public void RemoveReportingFilesAndCleanUp_DeleteTheExamFiles_CleanUpEndsSpeech()
    {
        IReportingSystem report;
        RISContext context;
        StartSpeech(out report, out context);
        string pdf = mTemp + "temp.pdf";
        // Exam files are named R<key>_1 with each extension; RemoveReportingFiles("9001") deletes
        // them and temp.pdf but keeps 9002's wav.
        string[] exam = new[] { ".wav", ".srr", ".pdf", ".doc" }.Select(e => mTemp + "R9001_1" + e).ToArray();
        string other = mTemp + "R9002_1.wav";
        foreach (string file in exam.Concat(new[] { pdf, other }))
            File.WriteAllText(file, "");
        mDirector.RemoveReportingFiles("9001");
        Assert.False(File.Exists(pdf));
        Assert.DoesNotContain(exam, File.Exists);
        Assert.True(File.Exists(other));
        File.WriteAllText(pdf, "");
        // CleanUp deletes the remaining temp files, 9002's included, and ends speech.
        mDirector.CleanUp();
        Assert.False(File.Exists(pdf));
        Assert.False(File.Exists(other));
        Assert.False(mEngine.Recognize("sign report"));
    }
}
