/*
 * Tests of the reporting director and the lookup data store. ReportRecordingModeTests check which
 * recording system ProvideRecordingSystem returns for a requested mode, given an exam's dictation
 * and recognition rows and its status. A static collector records the status bar messages that
 * choice produces. ReportFilesTests map report FORMAT values to reporting systems and check the
 * registered and cached report file names. ReportDataStoreTests cover lookup updates and their
 * change event, panel and grammar refresh, linked-table filtering and stored auto text content.
 * ReportFieldNavigationTests build a three-line report with three fields for each test and drive
 * navigation, deletion, user input, dictation cutting and map round-trips through the director.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using r2Common.Fields;
using Speech;
using Velneto.RISr2.Datastore;
using Velneto.RISr2.Datastore.WebReference;
using Velneto.RISr2.DataWindow.DataWindowBase;
using Velneto.RISr2.DictationControl;
using Velneto.RISr2.PhilipsRecodingSystem;
using Velneto.RISr2.r2Common.Event_Handlers.EventHandlers;
using Velneto.RISr2.r2SmControl;
using Velneto.RISr2.ReportingController;
using Story = WordHost.Story;
using WordProxyInf;
using Xunit;
using Mode = Velneto.RISr2.ReportingController.ReportingDirector.ReportingMode;

/// <summary>The recording system follows the report and dictation rows and the status.</summary>
public class ReportRecordingModeTests
{
    /// <summary>
    /// This list is shared by every test in the class. SavedExam clears it, so a test sees only the
    /// messages from its own call.
    /// </summary>
    static readonly List<string> sStatusBar = new List<string>();

    /// <summary>
    /// The handler casts its arguments to StatusBarMessageArgs and adds the message to the shared
    /// list.
    /// </summary>
    static ReportRecordingModeTests()
    {
        // The global events cannot be unsubscribed: one collector, registered once.
        GlobalEventHandler.getInstance().RegisterEvent("StatusBarUpdate", (s, e) => sStatusBar.Add(((StatusBarMessageArgs)e).Message));
    }

    /// <summary>A saved report with dictation and recognition rows, of which the first aDeleted of each are deleted.</summary>
    static DataSetContainer SavedExam(decimal aStatus, int aDictations, int aRecognitions, int aDeleted)
    {
        // SavedExam resets the host itself, so its callers in this class do not call Reset again.
        TestHost.Reset();
        DataSetContainer dsc = TestHost.SampleExam().DSC;
        // A REPORT_KEY makes this a saved report. The director then reports key 55 back.
        dsc.reportDetail.REPORT[0].REPORT_KEY = 55;
        dsc.ppsDetail.PPS[0].STATUS_KEY = aStatus;
        dsc.dictationDetail = new DictationDetail();
        for (int i = 0; i < aDictations; i++) dsc.dictationDetail.DICTATION.AddDICTATIONRow(i);
        for (int i = 0; i < aRecognitions; i++) dsc.dictationDetail.RECOGNITION_SM.AddRECOGNITION_SMRow(new byte[] { 1 });
        // Accepting the rows first matters: deleting a row that is still Added removes it from the
        // table outright, while an accepted row stays behind marked Deleted.
        dsc.dictationDetail.AcceptChanges();
        // The first aDeleted rows of every table in the set are deleted. For example SavedExam(3,
        // 2, 1, 1) leaves one live dictation and no live recognition.
        foreach (System.Data.DataTable t in dsc.dictationDetail.Tables)
            foreach (System.Data.DataRow r in t.Rows.Cast<System.Data.DataRow>().Take(aDeleted)) r.Delete();
        // Clearing after the setup keeps only messages raised by the call under test.
        sStatusBar.Clear();
        return dsc;
    }

    [Fact]
    public void NewReportTakesTheRequestedModeUnlessItHasDictation()
    {
        TestHost.Reset();
        ReportingDirector director = ReportingDirector.getInstance();
        DataSetContainer dsc = TestHost.SampleExam().DSC;
        // With no dictation rows, the requested speech mode is kept.
        Assert.IsType<speechMagicInterface>(director.ProvideRecordingSystem(dsc, Mode.PHILIPS_SPEECH));
        Assert.Equal(Mode.PHILIPS_SPEECH, director.reportingMode);

        dsc.dictationDetail = new DictationDetail();
        // A single dictation row is enough to switch to the plain recording system, and the
        // director's mode drops to PHILIPS.
        dsc.dictationDetail.DICTATION.AddDICTATIONRow(1);
        Assert.IsType<PhilipsRecordingSystem>(director.ProvideRecordingSystem(dsc, Mode.PHILIPS_SPEECH));
        Assert.Equal(Mode.PHILIPS, director.reportingMode);
    }

    [Fact]
    public void SavedDictationWithoutRecognitionFallsBackToDictationUnlessSigned()
    {
        ReportingDirector director = ReportingDirector.getInstance();
        // Status 3 with one live dictation and no recognition falls back to dictation and
        // announces it on the status bar.
        Assert.IsType<PhilipsRecordingSystem>(director.ProvideRecordingSystem(SavedExam(3, 1, 0, 0), Mode.PHILIPS_SPEECH));
        Assert.Equal(55, director.ReportKey);
        Assert.Equal(new[] { "No Voice Recognition Detected" }, sStatusBar);

        // Status 11's core status is the sign level: the requested speech stays.
        Assert.IsType<speechMagicInterface>(director.ProvideRecordingSystem(SavedExam(11, 1, 0, 0), Mode.PHILIPS_SPEECH));
        Assert.Equal(Mode.PHILIPS_SPEECH, director.reportingMode);
        // Keeping speech at status 11 raises no message at all.
        Assert.Empty(sStatusBar);
    }

    [Fact]
    public void RecognitionRowsDecideForSavedReports()
    {
        ReportingDirector director = ReportingDirector.getInstance();
        // Dictation and recognition both deleted: speech, whatever was asked.
        Assert.IsType<speechMagicInterface>(director.ProvideRecordingSystem(SavedExam(3, 1, 1, 1), Mode.PHILIPS));
        // The requested PHILIPS mode is overridden, and the director's mode becomes
        // PHILIPS_SPEECH.
        Assert.Equal(Mode.PHILIPS_SPEECH, director.reportingMode);
        // One dictation still live: no speech forced.
        Assert.IsType<PhilipsRecordingSystem>(director.ProvideRecordingSystem(SavedExam(3, 2, 1, 1), Mode.PHILIPS));

        // Live recognition: the requested mode, and speech is told it was detected.
        Assert.IsType<speechMagicInterface>(director.ProvideRecordingSystem(SavedExam(3, 1, 1, 0), Mode.PHILIPS_SPEECH));
        Assert.Equal(new[] { "Voice Recognition Detected" }, sStatusBar);
        // Live recognition does not force speech: a PHILIPS request stays PHILIPS.
        Assert.IsType<PhilipsRecordingSystem>(director.ProvideRecordingSystem(SavedExam(3, 1, 1, 0), Mode.PHILIPS));
        Assert.Equal(Mode.PHILIPS, director.reportingMode);
    }
}

/// <summary>The reporting system by FORMAT, and the registered and cached file names.</summary>
public class ReportFilesTests
{
    [Fact]
    public void ReportingSystemByFormat()
    {
        TestHost.Reset();
        ReportingDirector director = ReportingDirector.getInstance();
        ReportDetail rd = TestHost.SampleExam().DSC.reportDetail;
        // Each of these four formats is handled by the same WordProxy.
        foreach (string format in new[] { "XML", "XML.1", "LEGACY.RTF", "INBOUND_ORU.RTF" })
        {
            rd.REPORT[0].FORMAT = format;
            Assert.IsType<WordProxy>(director.ProvideReportingSystem(rd));
        }
        rd.REPORT[0].FORMAT = "PDF";
        // An unknown FORMAT such as PDF gets no reporting system, so callers must handle null.
        Assert.Null(director.ProvideReportingSystem(rd));
        // Without a report the settings' ReportingType decides.
        Assert.NotNull(director.ProvideReportingSystem(null));
        // The same PDF value in the ReportingType setting also yields null when no report is
        // given.
        TestHost.SetSetting("setting", "ReportingType", "PDF");
        Assert.Null(director.ProvideReportingSystem(null));
    }

    [Fact]
    public void RegisterNewReportingFileAndCachedFileName()
    {
        TestHost.Reset();
        ReportingDirector director = ReportingDirector.getInstance();
        director.InitializeReportingControl(false);
        // Detaching the director's handler stops later lookup changes from calling back into it.
        RISDataStore.getInstance().LookupTableChanged -= director.ReportingDirector_LookupTableChanged;
        director.reportingMode = Mode.PHILIPS;
        director.RegisterNewReportingFile("a.doc", "9001");
        director.reportingMode = Mode.PHILIPS_SPEECH;
        // The second registration for key 9001 replaces the first. It keeps the new file name and
        // the mode that is current at the moment of registering.
        director.RegisterNewReportingFile("b.doc", "9001");
        ReportingDirector.ReportingFile file = director.ReportingFiles["9001"];
        Assert.Equal(new object[] { "b.doc", Mode.PHILIPS_SPEECH }, new object[] { file.mFileName, file.mReportingMode });
        Assert.Single(director.ReportingFiles);

        string name = director.getCachedReportingFileNameByPPSKey(9001);
        // The name is "R" followed by the key, an underscore and digits. A repeat call returns the
        // same name, so it is fixed for the key.
        Assert.Matches(@"^R9001_\d+$", name);
        Assert.Equal(name, director.getCachedReportingFileNameByPPSKey(9001));
    }
}

/// <summary>The lookup store, its change event and the panels it refreshes.</summary>
public class ReportDataStoreTests
{
    [Fact]
    public void UpdateLookupTableRoundTripsAndRaisesLookupTableChanged()
    {
        TestHost.Reset();
        RISDataStore store = RISDataStore.getInstance();
        AutoText edited = new AutoText();
        // The edits below start from the stored lookup content.
        store.loadLookupTable(edited);
        edited.AUTO_TEXT.FindByAUTO_TEXT_KEY(101).NAME = "Chest normal";
        edited.AUTO_TEXT.FindByAUTO_TEXT_KEY(105).Delete();
        // The new auto text 106 gets a person link to 1001, which must survive the round trip.
        edited.AUTO_TEXT_X_PERSON.AddAUTO_TEXT_X_PERSONRow(edited.AUTO_TEXT.AddAUTO_TEXTRow(106, "Effusion", "Small effusion.", "effusion", 1, 1001), 1001);
        List<string> changed = null;
        RISDataStore.LookupTableChangedHandler handler = l => changed = l;
        store.LookupTableChanged += handler;
        try
        {
            // The update must write the change, refresh the cache and name the changed table in
            // the event.
            store.updateLookupTable(edited);
        }
        finally
        {
            // Removing the handler in finally keeps it off the shared store even if the update
            // throws.
            store.LookupTableChanged -= handler;
        }
        Assert.Equal(new[] { "AUTOTEXT" }, changed);
        AutoText stored = new AutoText();
        stored.ReadXml(TestHost.Config.DataFolder + "AutoText.xml");
        AutoText cached = (AutoText)store.getLookupTable("AUTOTEXT");
        // The file on disk and the cached table are checked in the same way, so both must reflect
        // the rename, the delete and the new link.
        foreach (AutoText at in new[] { stored, cached })
        {
            Assert.Equal("Chest normal", at.AUTO_TEXT.FindByAUTO_TEXT_KEY(101).NAME);
            Assert.Null(at.AUTO_TEXT.FindByAUTO_TEXT_KEY(105));
            Assert.Equal(1001, at.AUTO_TEXT.FindByAUTO_TEXT_KEY(106).GetAUTO_TEXT_X_PERSONRows().Single().RADIOLOGIST_PERSON_KEY);
        }
    }

    [Fact]
    public void AutoTextChangeRepopulatesPanelsAndGrammar()
    {
        TestHost.Reset();
        ReportingDirector director = ReportingDirector.getInstance();
        ReportingHelper helper = ReportingHelper.getInstance();
        director.InitializeReportingControl(false);
        try
        {
            director.ProvideRecordingSystem(TestHost.SampleExam().DSC, Mode.PHILIPS_SPEECH);
            helper.AutoText.Populate(new List<decimal> { 501 });
            helper.StandardReport.Populate(new List<decimal> { 501 });
            // Resetting the flag means its value at the end can only come from the lookup change.
            helper.mPendingLoadGrammar = false;

            AutoText lookup = (AutoText)RISDataStore.getInstance().getLookupTable("AUTOTEXT");
            foreach (decimal key in new decimal[] { 106, 206 })
            {
                // Organisation entries (no owner, person or procedure): an auto text and a standard answer.
                lookup.AUTO_TEXT.AddAUTO_TEXTRow(key, "New " + key, "Text.", "phrase " + key, key < 200 ? 1 : 2, 0).SetOWNER_PERSON_KEYNull();
            }
            // The update raises LookupTableChanged, and the director's handler then refreshes the
            // panels and the grammar.
            RISDataStore.getInstance().updateLookupTable(lookup);

            Assert.Contains(helper.AutoText.TreeView.Nodes.Cast<TreeNode>(), n => n.Name == "106");
            Assert.Contains(helper.StandardReport.TreeView.Nodes.Cast<TreeNode>(), n => n.Name == "206");
            Assert.Contains("phrase 106", SpeechEngine.Instance.Grammar);
            Assert.Contains("phrase 206", SpeechEngine.Instance.Grammar);
            // The grammar tab is hidden: its reload waits until it shows.
            Assert.True(helper.mPendingLoadGrammar);
        }
        finally
        {
            // Detaching in finally stops the director from reacting to lookup changes made by
            // other tests.
            RISDataStore.getInstance().LookupTableChanged -= director.ReportingDirector_LookupTableChanged;
        }
    }

    [Fact]
    public void FilteredLookupReturnsOnlyMatchingDocuments()
    {
        TestHost.Reset();
        Document bySps = new Document();
        // Only DOCUMENT rows linked through DOCUMENT_X_SPS_CODE to SPS_CODE_KEY 501 are filled in.
        // OrderBy is there because row order is not part of the check.
        RISDataStore.getInstance().getLookupTable(bySps, bySps.DOCUMENT_X_SPS_CODE, bySps.DOCUMENT_X_SPS_CODE.Columns["SPS_CODE_KEY"], 501);
        Assert.Equal(new decimal[] { 801, 803, 805 }, bySps.DOCUMENT.Cast<Document.DOCUMENTRow>().Select(r => r.DOCUMENT_KEY).OrderBy(k => k));

        // The table and column may be another instance's (as RPTTemplateSelect passes them).
        Document bySeries = new Document();
        RISDataStore.getInstance().getLookupTable(bySeries, bySps.DOCUMENT_X_STUDY_SERIES, bySps.DOCUMENT_X_STUDY_SERIES.Columns["STUDY_SERIES_KEY"], 601);
        Assert.Equal(new decimal[] { 802 }, bySeries.DOCUMENT.Cast<Document.DOCUMENTRow>().Select(r => r.DOCUMENT_KEY));
    }

    [Fact]
    public void GetAutoTextByAutoTextKeysReturnsStoredContent()
    {
        TestHost.Reset();
        string folder = TestHost.Config.DataFolder + "AutoTexts/";
        // The contents come back in the same order as the keys.
        RISServer.AutoTextContent[] content = RISDataStore.getInstance().getAutoTextByAutoTextKeys(new decimal[] { 101, 102 });
        Assert.Equal(File.ReadAllBytes(folder + "AT101.doc"), content[0].Doc);
        Assert.Equal(File.ReadAllText(folder + "AT101.xml"), content[0].Map);
        // 102 has no stored document: its content is made from its text.
        string file = Path.GetTempFileName();
        File.WriteAllBytes(file, content[1].Doc);
        // The document is opened from a temp file because WordHost opens files, not bytes.
        Assert.Equal("No change since the previous study.", WordHost.Document.Open(file).GetText(Story.Main));
    }
}

/// <summary>Field navigation through the director on a report the test builds.</summary>
public class ReportFieldNavigationTests : IDisposable
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh report and Dispose
    /// closes it afterwards.
    /// </summary>
    ReportingDirector mDirector;
    IReportingSystem mReport;
    SoundRecorder mRecorder;
    Field mAge, mFindings, mConclusion;

    /// <summary>
    /// Opens the sample exam as the host does, then writes the report
    /// "History: [..]\rFindings: [..]\rConclusion: [..]" with a data field, a user input and a jump point.
    /// </summary>
    public ReportFieldNavigationTests()
    {
        TestHost.Reset();
        mDirector = ReportingDirector.getInstance();
        // Re-activating the open alias would keep its report: close whatever was left open.
        if (mDirector.ReportingFileAlias != "") mDirector.Close(decimal.Parse(mDirector.ReportingFileAlias));
        // The temp storage path is set before InitializeReportingControl runs.
        mDirector.TempStoragePath = TestHost.Config.TempStoragePath;
        mDirector.InitializeReportingControl(false);
        RISDataStore.getInstance().LookupTableChanged -= mDirector.ReportingDirector_LookupTableChanged;
        TestHost.OpenSampleExam(Mode.PHILIPS, out mRecorder, out mReport);
        // Two seconds of audio, opened again for the recorder to take its length.
        File.WriteAllBytes(mRecorder.filename, new byte[44 + 8 * 2000]);
        mRecorder.open(mRecorder.filename, mRecorder.alias);
        // Paragraphs are separated by \r, and the labels are inserted at the very start of the
        // empty main story.
        mReport.Document.Replace(Story.Main, 0, 0, "History: \rFindings: \rConclusion: ");
        // The order of insertion is the order the fields take in DocumentMap.Fields. That is why
        // GetJumpPoints lists Conclusion before Findings and the removal test expects Conclusion
        // before Age.
        mConclusion = Insert(new JumpPointField { Name = "Conclusion", NamePhonetic = "impression", DisplayText = "..." }, "Conclusion: ");
        mFindings = Insert(new UserInputField { Name = "Findings", DisplayText = "..." }, "Findings: ");
        mAge = Insert(new DataField { Name = "Age", DisplayText = "42", DataWindow = "PATIENT", XPathExpression = "AGE" }, "History: ");
        // The caret goes back to the start, so navigation begins before every field.
        mReport.Document.Select(Story.Main, 0, 0);
    }

    public void Dispose()
    {
        // The exam is closed under the recorder's alias, which is also the key the director uses.
        mDirector.Close(decimal.Parse(mRecorder.alias));
    }

    Field Insert(Field aField, string aAfter)
    {
        // The caret is placed just after the first occurrence of the label. For "Findings: " in
        // "History: \rFindings: \rConclusion: " that is 10 + 10 = 20.
        int at = Text.IndexOf(aAfter) + aAfter.Length;
        mReport.Document.Select(Story.Main, at, at);
        // The field is passed by ref and the updated reference is returned, so callers hold the
        // field the report actually inserted, with its assigned Id.
        mReport.InsertField(ref aField);
        return aField;
    }

    string Text
    {
        get { return mReport.Document.GetText(Story.Main); }
    }

    string Selected
    {
        get { return mReport.Document.GetText(mReport.Document.Selection); }
    }

    [Fact]
    public void MoveToFieldStepsThroughJumpPoints()
    {
        Assert.Same(mReport, mDirector.ReportingSystem);
        Assert.Equal(new[] { mConclusion, mFindings }, mDirector.GetJumpPoints());
        // No section is current while the caret sits before every field.
        Assert.Equal("", mDirector.GetCurrentSection());
        mDirector.MoveToField(true);
        Assert.Equal(mFindings.Id, mDirector.GetCurrentSection());
        // Moving to a field selects its placeholder text.
        Assert.Equal("...", Selected);
        mDirector.MoveToField(true);
        Assert.Equal(mConclusion.Id, mDirector.GetCurrentSection());
        mDirector.MoveToField(true);
        // Moving forward from the last jump point leaves the selection on it.
        Assert.Equal(mConclusion.Id, mDirector.GetCurrentSection());
        mDirector.MoveToField(false);
        // Moving back from Conclusion reaches Findings. Age is a data field and is never stepped
        // to.
        Assert.Equal(mFindings.Id, mDirector.GetCurrentSection());
    }

    [Fact]
    public void MoveToFieldByIdAndToItsEnds()
    {
        mDirector.MoveToField(mConclusion.Id);
        Assert.Equal(mConclusion.Id, mDirector.GetCurrentSection());
        int start = Text.IndexOf("Conclusion: [") + "Conclusion: [".Length;
        // The selection spans the three characters of "..." inside the brackets.
        Assert.Equal(new[] { start, start + 3 }, new[] { mReport.Document.Selection.Start, mReport.Document.Selection.End });

        mDirector.MoveToEndOfField(null, EventArgs.Empty);
        // Moving to the end collapses the selection after the placeholder, and moving to the start
        // collapses it before.
        Assert.Equal(new[] { start + 3, start + 3 }, new[] { mReport.Document.Selection.Start, mReport.Document.Selection.End });
        mDirector.MoveToStartOfField(null, EventArgs.Empty);
        Assert.Equal(new[] { start, start }, new[] { mReport.Document.Selection.Start, mReport.Document.Selection.End });

        // Only jump points are reached by id.
        Assert.Throws<InvalidOperationException>(() => mDirector.MoveToField(mAge.Id));
    }

    [Fact]
    public void MoveToNamedFieldByNameOrPhoneticAndWraps()
    {
        mDirector.MoveToNamedFieldEvent("impression");
        Assert.Equal(mConclusion.Id, mDirector.GetCurrentSection());
        // Names match without regard to case, and the phonetic name works as well.
        mDirector.MoveToNamedFieldEvent("FINDINGS");
        Assert.Equal(mFindings.Id, mDirector.GetCurrentSection());
        mDirector.MoveToNamedFieldEvent("age");
        // "age" names a data field, which is not a target, so the current section does not change.
        Assert.Equal(mFindings.Id, mDirector.GetCurrentSection());
    }

    [Fact]
    public void DeleteFieldClearsTheCurrentFieldAndRemovalTakesNestedFields()
    {
        mDirector.MoveToField(mFindings.Id);
        mDirector.DeleteField(null, EventArgs.Empty);
        // Deleting empties the field's text, but the field stays in the map.
        Assert.Equal("History: [42]\rFindings: []\rConclusion: [...]", Text);
        Assert.Contains(mFindings, mReport.DocumentMap.Fields);

        // A jump point put in the user input (as the field editor does) is then the current section.
        Field detail = new JumpPointField { Name = "Detail", DisplayText = "...", ParentID = mReport.GetParentFieldID() };
        mReport.InsertField(ref detail);
        Assert.Equal("History: [42]\rFindings: [[...]]\rConclusion: [...]", Text);
        // The nested jump point sits inside Findings' brackets and becomes the current section.
        Assert.Equal(detail.Id, mDirector.GetCurrentSection());

        List<string> removed = new List<string>();
        mReport.DocumentMap.FieldRemoved += removed.Add;
        mReport.DeleteField(mFindings);
        // Removing a field removes its nested field first, and FieldRemoved fires for each, child
        // before parent.
        Assert.Equal(new[] { detail.Id, mFindings.Id }, removed);
        // Removal takes the brackets too, leaving only the label.
        Assert.Equal("History: [42]\rFindings: \rConclusion: [...]", Text);
        Assert.Equal(new[] { mConclusion, mAge }, mReport.DocumentMap.Fields);
        Assert.Throws<InvalidOperationException>(() => mDirector.MoveToField(mFindings.Id));
    }

    [Fact]
    public void SetUserInputReplacesOrAppendsByName()
    {
        mDirector.SetUserInput(new Hashtable { { "Findings", "Clear lungs." } }, false);
        Assert.Contains("Findings: [Clear lungs.]", Text);
        // With false, text goes into the placeholder the first time and is then appended to what
        // is already there.
        mDirector.SetUserInput(new Hashtable { { "Findings", " No effusion." } }, false);
        Assert.Contains("Findings: [Clear lungs. No effusion.]", Text);
        mDirector.SetUserInput(new Hashtable { { "Findings", "Normal." }, { "Conclusion", "None." } }, true);
        // With true, the text replaces the existing content. The name "Conclusion" also reaches
        // the jump point.
        Assert.Equal("History: [42]\rFindings: [Normal.]\rConclusion: [None.]", Text);
        // ReportText follows the text written into the document.
        Assert.Equal("Normal.", mFindings.ReportText);
    }

    [Fact]
    public void DeleteDictationToEndCutsFromThePosition()
    {
        mRecorder.position = 500;
        mDirector.DeleteDictationToEnd();
        // Cutting at 500 leaves 500 units, so the file is 44 + 4000 = 4044 bytes.
        Assert.Equal(500, mRecorder.streamLength);
        Assert.Equal(44 + 8 * 500, new FileInfo(mRecorder.filename).Length);
    }

    [Fact]
    public void SerializedMapKeepsEveryFieldThroughSaveAndOpen()
    {
        // One non-default value is set on every kind of property, so that each must survive Save
        // and Open.
        mAge.ParentID = mFindings.Id;
        mAge.Approved = true;
        ((DataField)mAge).AllowUserManualUpdate = true;
        ((JumpPointField)mConclusion).VoiceEnabled = true;
        mConclusion.DocumentArea = DocumentArea.Footer;
        mFindings.ReportText = "a\rb";
        mReport.Save();
        // A null report makes the settings choose the reporting system, as for a new report.
        IReportingSystem reopened = mDirector.ProvideReportingSystem(null);
        reopened.Open(mReport.FileName, null, mReport.DocumentMap.Serialize());

        // The null-conditional members give empty parts for other field types, so one string
        // compares fields of every kind.
        Func<Field, string> describe = f => string.Join("|", f.GetType().Name, f.Id, f.Name, f.DisplayText, f.ParentID, f.DocumentArea, f.ReportText,
            (f as JumpPointField)?.NamePhonetic, (f as JumpPointField)?.VoiceEnabled,
            (f as DataField)?.DataWindow, (f as DataField)?.XPathExpression, (f as DataField)?.AllowUserManualUpdate, f.Approved);
        Assert.Equal(mReport.DocumentMap.Fields.Select(describe), reopened.DocumentMap.Fields.Select(describe));
        // The start positions must match too, not just the field properties.
        Assert.Equal(mReport.DocumentMap.Fields.Select(mReport.GetStartPositionOfField), reopened.DocumentMap.Fields.Select(reopened.GetStartPositionOfField));
        // Only the data field is listed, as its data window and XPath joined by a dot.
        Assert.Equal(new[] { "PATIENT.AGE" }, reopened.DocumentMap.GetFieldNamesInDocument());
    }
}
