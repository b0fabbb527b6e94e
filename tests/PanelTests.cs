/*
 * Runs xUnit tests on the reporting helper panel, its list panels and the field editor, using real
 * WinForms controls on a shown form. PanelSession builds that form with the helper docked in it,
 * starts the director and opens the sample exam through TestHost. The tests then act through tab
 * selection, context menu items and synthetic clicks, and pump window messages after each step so
 * that queued work runs before the asserts. Modal dialogs are driven by a timer that finds each
 * newly opened modal form while the call that showed it is still blocked. Helper and director come
 * from getInstance and keep static events, so each test must dispose its session.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTree;
using r2Common.Fields;
using Velneto.RISr2.DataWindow.DataWindowBase;
using Velneto.RISr2.DataWindow.FormDesigner.Forms;
using Velneto.RISr2.Datastore.WebReference;
using Velneto.RISr2.DictationControl;
using Velneto.RISr2.r2Common.Controls;
using Velneto.RISr2.r2Common.Reporting;
using Velneto.RISr2.r2Common.Utils;
using Velneto.RISr2.ReportingController;
using Velneto.RISr2.ReportingController.Controls;
using Velneto.RISr2.UI.Main_Components.DataWindowViewers;
using WordHost;
using WordProxyInf;
using Xunit;
using Timer = System.Windows.Forms.Timer;
using TreeView = System.Windows.Forms.TreeView;

/// <summary>
/// The host's part for the panel tests, as example/Program.cs does it: the helper panel on a shown form,
/// the director started in speech mode, the sample exam opened. Dispose closes the exam and the form.
/// </summary>
sealed class PanelSession : IDisposable
{
    /// <summary>
    /// The form is shown with a fixed size so that the docked panel and its boxes get real heights
    /// for the layout asserts.
    /// </summary>
    public readonly Form Form = new Form { Width = 1000, Height = 750 };
    public readonly ReportingHelper Helper;
    /// <summary>
    /// Field initializers run before the constructor body, so the director is fetched before
    /// TestHost.Reset runs.
    /// </summary>
    public readonly ReportingDirector Director = ReportingDirector.getInstance();
    /// <summary>
    /// Filled by Watch; Dispose disposes it.
    /// </summary>
    public DirectorEvents Events;
    /// <summary>
    /// Context, Rs and Recorder are set by Open, or by a test that calls OpenSampleExam itself.
    /// Dispose reads Context and Recorder, so an exam opened either way is closed at the end.
    /// </summary>
    public RISContext Context;
    public IReportingSystem Rs;
    public SoundRecorder Recorder;

    /// <summary>aSettings runs on the fresh settings before the panel is built.</summary>
    public PanelSession(Action aSettings = null)
    {
        // Reset runs before aSettings, so the settings start fresh and the changes a test makes
        // are the only ones the panel sees when it is built below.
        TestHost.Reset();
        aSettings?.Invoke();
        // A panel left by an earlier test is disposed, so that getInstance builds a fresh one.
        ReportingHelper.getInstance().Dispose();
        // This call comes after the Dispose above, so it builds the panel with the settings
        // already applied.
        Helper = ReportingHelper.getInstance();
        Helper.Dock = DockStyle.Right;
        Helper.Width = 320;
        Form.Controls.Add(Helper);
        // The form is shown and pumped before the director is set up, so the panel's window exists
        // and its Load has run.
        Form.Show();
        Pump();
        // The temp storage path is set before InitializeReportingControl runs.
        Director.TempStoragePath = TestHost.Config.TempStoragePath;
        Director.InitializeReportingControl(true);
        Director.InitializeReport(ReportingDirector.ReportingMode.PHILIPS_SPEECH);
    }

    /// <summary>Opens the sample exam (changed by aChange) as the host does.</summary>
    public void Open(Action<DataSetContainer> aChange = null)
    {
        // The tests use aChange to edit the exam's DataSetContainer before it opens, for example
        // its status key or report format. The out parameters fill Recorder and Rs for the other
        // helpers and for Dispose.
        Context = TestHost.OpenSampleExam(ReportingDirector.ReportingMode.PHILIPS_SPEECH, out Recorder, out Rs, aChange);
        // The director draws the panel trees, and the pump lets that drawing run before the test
        // reads the nodes.
        Director.TreeBaseDrawObjects();
        Pump();
    }

    /// <summary>Records the named director events in Events until Dispose.</summary>
    public void Watch(params string[] aEvents)
    {
        // Raised holds one string per event, either the bare name or the name followed by its
        // arguments in parentheses, in the order the events were raised.
        Events = new DirectorEvents(aEvents);
    }

    /// <summary>Inserts the field at the cursor, then puts the cursor at the start of its text.</summary>
    public T Add<T>(T aField) where T : Field
    {
        // InsertField takes a ref Field, and a ref argument must have exactly that type, so the T
        // value goes through a Field local. The method returns the caller's reference.
        Field f = aField;
        // The parent comes from the cursor position. After Add(Findings), the cursor sits at the
        // start of Findings, so a JumpPointField added next gets Findings' Id as its ParentID. The
        // section tests then show Size nested under Findings.
        f.ParentID = Rs.GetParentFieldID();
        Rs.InsertField(ref f);
        Rs.MoveToStartOfField();
        return aField;
    }

    public TabControl Tabs
    {
        // The control is looked up by name on every access, searching all nested controls of the
        // helper.
        get { return Find<TabControl>(Helper, "TabAnswer"); }
    }

    public void Tab(string aName)
    {
        // Tabs are chosen by page name. The pump lets the panels react to the switch, since some
        // of them defer their population until they are shown.
        Tabs.SelectedTab = Tabs.TabPages[aName];
        Pump();
    }

    public static T Find<T>(Control aRoot, string aName) where T : Control
    {
        // Searches all descendants. If no control has the name, indexing [0] throws, and if the
        // first match has another type, the cast throws.
        return (T)aRoot.Controls.Find(aName, true)[0];
    }

    public static void Menu(Control aControl, string aItem)
    {
        // Clicks the named item of the control's context menu in code, without opening the menu.
        aControl.ContextMenuStrip.Items[aItem].PerformClick();
    }

    public static string[] Texts(System.Collections.IEnumerable aNodes)
    {
        // Lists only the top-level nodes passed in, in order.
        return aNodes.Cast<TreeNode>().Select(n => n.Text).ToArray();
    }

    /// <summary>Clicks the row of the tree stand-in's i-th node, as the mouse does.</summary>
    public static void Click(UltraTree aTree, int i)
    {
        // The UltraTree's first child control is expected to be a TreeView.
        TreeView tv = (TreeView)aTree.Controls[0];
        // The index counts all root nodes first, then the children of each root in turn. With
        // roots A and B, and children a under A and b under B, the order is A, B, a, b. Only two
        // levels are reachable.
        System.Drawing.Rectangle r = tv.Nodes.Cast<TreeNode>().Concat(tv.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>())).ElementAt(i).Bounds;
        // OnMouseClick is protected, so it is invoked through reflection. The click lands 2 px
        // inside the node's left edge at its vertical middle, and it raises MouseClick without any
        // real mouse message.
        typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance)
            .Invoke(tv, new object[] { new MouseEventArgs(MouseButtons.Left, 1, r.X + 2, r.Y + r.Height / 2, 0) });
        Pump();
    }

    /// <summary>Processes the pending window messages; with aUntil, until it holds (at most 5 s).</summary>
    public static void Pump(Func<bool> aUntil = null)
    {
        // DoEvents always runs at least once. With aUntil, the loop continues until the condition
        // holds or five seconds pass, then returns without an error, leaving the caller's assert
        // to report the failure.
        DateTime end = DateTime.Now.AddSeconds(5);
        do
        {
            Thread.Sleep(10);
            Application.DoEvents();
        }
        while (aUntil != null && !aUntil() && DateTime.Now < end);
    }

    /// <summary>
    /// Runs aOpen, which shows modal dialogs, and drives each new one from a timer: aStep gets it on
    /// every tick until it returns true, then it is closed. Returns how many dialogs were driven.
    /// </summary>
    public static int Modal(Action aOpen, Func<Form, bool> aStep)
    {
        // The forms already open are recorded first, so only dialogs opened by aOpen are driven.
        Form[] before = Application.OpenForms.Cast<Form>().ToArray();
        int count = 0;
        System.Runtime.ExceptionServices.ExceptionDispatchInfo error = null;
        // A WinForms timer is used because aOpen blocks inside a modal message loop, and that loop
        // still dispatches timer ticks on this thread.
        Timer t = new Timer { Interval = 50 };
        t.Tick += delegate
        {
            // Each tick handles at most one new modal form, the first one found.
            Form f = Application.OpenForms.Cast<Form>().ToArray().FirstOrDefault(x => x.Modal && !before.Contains(x));
            if (f == null)
                return;
            // done starts as true, so a step that throws still closes its dialog instead of
            // leaving aOpen blocked.
            bool done = true;
            // A step that returns false is called again on later ticks with the same form. Search
            // uses this to wait for its results.
            try { done = aStep(f); }
            catch (Exception e) { error = error ?? System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e); }
            if (done)
            {
                // count counts dialogs closed here, so a call that shows one message box yields 1,
                // and one that shows none yields 0.
                count++;
                f.Close();
            }
        };
        t.Start();
        try { aOpen(); }
        finally { t.Dispose(); }
        error?.Throw();
        return count;
    }

    /// <summary>Answers a modal message box with aAnswer.</summary>
    public static int Answer(Action aOpen, DialogResult aAnswer = DialogResult.OK)
    {
        // Setting DialogResult on a modal form ends its ShowDialog with that value, and returning
        // true closes it on the first tick. Callers compare the result with 1 to learn whether a
        // message was shown.
        return Modal(aOpen, f => { f.DialogResult = aAnswer; return true; });
    }

    public void Dispose()
    {
        // MessageBoxCS.Answer is reset so that a hook a test installed cannot answer message boxes
        // in later tests.
        Events?.Dispose();
        MessageBoxCS.Answer = null;
        // A running recording is stopped before the exam is closed.
        if (Recorder != null && Recorder.isRecording)
            Recorder.stop();
        if (Context != null)
            Director.Close(Context.DSC.ppsDetail.PPS[0].PPS_KEY);
        // Disposing the form also disposes the helper panel it contains.
        Form.Dispose();
        // RPTSections never removes its director handlers: those of the disposed panels are dropped.
        foreach (EventInfo e in typeof(ReportingDirector).GetEvents(BindingFlags.Public | BindingFlags.Static))
        {
            // Reads each static event's delegate through a field that shares the event's name. For
            // an event with no such field, GetField returns null and the event is skipped.
            Delegate d = typeof(ReportingDirector).GetField(e.Name, BindingFlags.NonPublic | BindingFlags.Static)?.GetValue(null) as Delegate;
            // Only handlers whose target is a disposed Control are removed. Static handlers, which
            // have a null target, and handlers of live controls are kept.
            foreach (Delegate h in d?.GetInvocationList() ?? new Delegate[0])
                if ((h.Target as Control)?.IsDisposed == true)
                    e.RemoveEventHandler(null, h);
        }
    }
}

/// <summary>The helper panel as the director opens a report in it, and its layout.</summary>
public class PanelHelperTests
{
    /// <summary>
    /// Opens the sample exam in speech mode, checks the filled panels, closes the exam, and then
    /// reopens it approved and without speech.
    /// </summary>
    [Fact]
    public void OpeningPopulatesPanelsAndCloseClearsThem()
    {
        using (PanelSession s = new PanelSession())
        {
            // PlayPressedEvent is watched only so that its absence can be asserted at the end.
            s.Watch("SetActiveReportCompleteEvent", "CloseReportCompleteEvent", "PlayPressedEvent");
            s.Open();
            // Opening raises SetActiveReportCompleteEvent once and no close event.
            Assert.Equal(new[] { "SetActiveReportCompleteEvent" }, s.Events.Raised);
            Assert.Equal(new List<decimal> { 501 }, s.Helper.StudyCodeKeys);
            Assert.True(s.Helper.AutoText.Enabled && s.Helper.StandardReport.Enabled && s.Helper.DecisionTree.Enabled && s.Helper.Template.Enabled);
            Assert.Equal(4, s.Helper.AutoText.TreeView.Nodes.Count);
            Assert.Equal(4, s.Helper.StandardReport.TreeView.Nodes.Count);
            Assert.Equal(new[] { "CT Chest" }, PanelSession.Texts(PanelSession.Find<TreeView>(s.Helper.DecisionTree, "msDecisionTree").Nodes));
            // Refresh reloads the shown voice commands.
            s.Tab("tabPageCommands");
            // The grammar tree is emptied by hand, so the NotEmpty assert shows that Refresh loads
            // the commands again.
            s.Helper.SMGrammarControl.Clear();
            s.Helper.Refresh();
            Assert.NotEmpty(s.Helper.SMGrammarControl.TreeView.Nodes);

            // Closing must raise CloseReportCompleteEvent as the last event and leave the director
            // without a ReportingSystem.
            s.Director.Close(9001);
            Assert.Equal("CloseReportCompleteEvent", s.Events.Raised.Last());
            Assert.Null(s.Director.ReportingSystem);

            // A saved, approved report opened without speech switches the pedal off.
            File.WriteAllText(TestHost.Config.DataFolder + "Exam/ReportDetail.xml", "<ReportDetail><REPORT REPORT_KEY=\"55\" FORMAT=\"XML\" /></ReportDetail>");
            // The speech state is reset before the exam is reopened in the other reporting mode.
            s.Director.ResetSpeechMagic();
            // The results are stored in the session so that Dispose closes this second exam and
            // stops its recorder.
            s.Context = TestHost.OpenSampleExam(ReportingDirector.ReportingMode.PHILIPS, out s.Recorder, out s.Rs, d => d.ppsDetail.PPS[0].STATUS_KEY = TestHost.Config.ApprovedStatusKey);
            // The Play button is pressed on the dictation device, and no PlayPressedEvent may
            // follow.
            Devices.DictationDevice.Instance.Click(Devices.DeviceButton.Play);
            Assert.DoesNotContain("PlayPressedEvent", s.Events.Raised);
        }
    }

    /// <summary>
    /// With the approved status key, all four inserting panels are disabled, and the decision tree
    /// and template tree stay empty.
    /// </summary>
    [Fact]
    public void ApprovedReportDisablesTheInsertingPanels()
    {
        using (PanelSession s = new PanelSession())
        {
            s.Watch("SetActiveReportCompleteEvent");
            s.Open(d => d.ppsDetail.PPS[0].STATUS_KEY = TestHost.Config.ApprovedStatusKey);
            Assert.Equal(new[] { "SetActiveReportCompleteEvent" }, s.Events.Raised);
            Assert.False(s.Helper.AutoText.Enabled || s.Helper.StandardReport.Enabled || s.Helper.DecisionTree.Enabled || s.Helper.Template.Enabled);
            Assert.Empty(PanelSession.Find<TreeView>(s.Helper.DecisionTree, "msDecisionTree").Nodes);
            // Templates are checked after the AutoText tab is shown, so a population deferred
            // while it was hidden would have run by then.
            s.Tab("tabPageAutoText");
            Assert.Empty(PanelSession.Find<TreeView>(s.Helper.Template, "tvTemplates").Nodes);
        }
    }

    /// <summary>
    /// With report format LEGACY.RTF, the only template listed is the legacy one.
    /// </summary>
    [Fact]
    public void TemplatesFollowTheReportFormat()
    {
        using (PanelSession s = new PanelSession())
        {
            s.Open(d => d.reportDetail.REPORT[0].FORMAT = "LEGACY.RTF");
            s.Tab("tabPageAutoText");
            TreeView templates = PanelSession.Find<TreeView>(s.Helper.Template, "tvTemplates");
            Assert.Equal(new[] { "(501) CT Chest - CT chest legacy" }, PanelSession.Texts(templates.Nodes));
            // A populate while shown is not undone by the one that waited while hidden.
            string[] diagnostic = { "(501) CT Chest - CT chest standard", "Chest series - Chest series standard" };
            // Repopulates with the diagnostic document type while the tab is visible. The two tab
            // switches give a deferred populate its chance to run, and the list must stay the
            // diagnostic one.
            s.Helper.RPTTemplateSelector.Populate(s.Context, TestHost.Config.DocumentTypeDiagnosticReport);
            s.Tab("tabPageDecisionTree");
            s.Tab("tabPageAutoText");
            Assert.Equal(diagnostic, PanelSession.Texts(templates.Nodes));
        }
    }

    /// <summary>
    /// The settings are applied before the panel is built: ShowSA off, body font size 10 saved, and
    /// the voice commands permission denied.
    /// </summary>
    [Fact]
    public void SavedPreferenceAndDeniedPermissionShapeThePanel()
    {
        using (PanelSession s = new PanelSession(() =>
        {
            UserPreferenceContainer p = UserPreferenceContainer.getInstance();
            p.ShowSA = false;
            p.ReportTabBodyFontSize = 10;
            p.saveUserPreferences(true);
            TestHost.SetSetting("permission", "UI.PPS.ReportingHelper.VoiceCommands.OpenForm", "Deny");
        }))
        {
            // Only two tab pages remain, so the commands page is absent.
            Assert.Equal(new[] { "tabPageDecisionTree", "tabPageAutoText" }, s.Tabs.TabPages.Cast<TabPage>().Select(p => p.Name));
            s.Tab("tabPageAutoText");
            s.Helper.Refresh();
            Control at = PanelSession.Find<Control>(s.Helper, "ultraExpandableGroupBox3");
            Control sections = PanelSession.Find<Control>(s.Helper, "ultraExpandableGroupBox5");
            Control templates = PanelSession.Find<Control>(s.Helper, "ultraExpandableGroupBox2");
            // With ShowSA false, ultraExpandableGroupBox4 is hidden while the other three boxes
            // stay visible.
            Assert.False(PanelSession.Find<Control>(s.Helper, "ultraExpandableGroupBox4").Visible);
            Assert.True(at.Visible && sections.Visible && templates.Visible);
            // The saved font size reaches the AutoText tree.
            Assert.Equal(10, s.Helper.AutoText.TreeView.Font.Size);
            int h = s.Helper.splitContainer2.Panel1.Height;
            // The three visible boxes split Panel1's height 40/30/30, truncated. For h = 500 that
            // gives 200, 150 and 150.
            Assert.Equal(new[] { (int)(h * 0.40), (int)(h * 0.30), (int)(h * 0.30) }, new[] { at.Height, sections.Height, templates.Height });

            // Collapsing the AutoText box leaves the two other boxes half of the rest each.
            ((Infragistics.Win.Misc.UltraExpandableGroupBox)at).Expanded = false;
            // The collapsed box keeps some height, and the remainder is halved. If h = 500 and the
            // collapsed box is 20 high, each of the other boxes gets (int)(480 * 0.5) = 240.
            Assert.Equal((int)((h - at.Height) * 0.50), sections.Height);
            Assert.Equal(sections.Height, templates.Height);
        }
    }

    /// <summary>
    /// The data window is suspended exactly while the helper's data window box is collapsed,
    /// whether the box is collapsed directly or through the saved preference.
    /// </summary>
    [Fact]
    public void DataWindowIsSuspendedWhileItsBoxIsCollapsed()
    {
        using (PanelSession s = new PanelSession())
        {
            s.Open();
            CachableDWContainer dw = CachableDWContainer.GetInstance("DataWindow.dll", "DataWindow.dwc.STND_REPORT_ITEMS");
            Panel holder = new Panel();
            holder.Controls.Add(dw);
            // The data window goes into a holder panel, and the director shows that holder in the
            // helper.
            s.Director.ShowDataWindow(holder);
            Assert.True(s.Helper.uegbDatawindow.Expanded);
            Assert.False(dw.Suspend);
            s.Helper.uegbDatawindow.Expanded = false;
            Assert.True(dw.Suspend);
            s.Helper.uegbDatawindow.Expanded = true;
            Assert.False(dw.Suspend);

            // With the preference off, Refresh collapses the box, and that collapse suspends the
            // window.
            UserPreferenceContainer.getInstance().ReportingHelperDWExpanded = false;
            s.Helper.Refresh();
            Assert.False(s.Helper.uegbDatawindow.Expanded);
            Assert.True(dw.Suspend);
        }
    }

    /// <summary>
    /// The saved splitter distance of 250 is applied when the panel opens and is restored after the
    /// splitter is moved.
    /// </summary>
    [Fact]
    public void SplitterReturnsToTheSavedDistance()
    {
        using (PanelSession s = new PanelSession(() => UserPreferenceContainer.getInstance().ReportingHelperDWSplitter = 250))
        {
            // The test waits until the panel reports WasOpened, since the saved distance is
            // applied only then.
            PanelSession.Pump(() => s.Helper.WasOpened);
            SplitContainer split = s.Helper.splitContainer2;
            Assert.Equal(250, split.SplitterDistance);
            split.SplitterDistance = 200;
            // A pump after the move lets the panel put the distance back.
            PanelSession.Pump();
            Assert.Equal(250, split.SplitterDistance);
        }
    }

    /// <summary>
    /// While the recorder is recording, the answer tabs are disabled. After stop, and a pump, they
    /// are enabled again.
    /// </summary>
    [Fact]
    public void RecordingLocksTheTabs()
    {
        using (PanelSession s = new PanelSession())
        {
            s.Open();
            Assert.True(s.Recorder.record());
            Assert.False(s.Tabs.Enabled);
            s.Recorder.stop();
            PanelSession.Pump();
            Assert.True(s.Tabs.Enabled);
        }
    }
}

/// <summary>The AutoText, Standard Answers, search, decision tree and templates panels.</summary>
public class PanelListTests
{
    /// <summary>
    /// Lists the user's AutoText entries with their ownership suffixes, then previews entry 101 and
    /// accepts, which inserts it.
    /// </summary>
    [Fact]
    public void AutoTextListsTheUsersEntriesAndPreviewInserts()
    {
        using (PanelSession s = new PanelSession())
        {
            s.Watch("InsertAutoTextEvent");
            s.Open();
            TreeView tv = s.Helper.AutoText.TreeView;
            Assert.Equal(new[] { "Chest comparison", "No change (added by a user)", "Normal chest (added by me)", "Signature" }, PanelSession.Texts(tv.Nodes));

            s.Tab("tabPageAutoText");
            // The string indexer of TreeNodeCollection finds a node by its Name key, not by its
            // text.
            tv.SelectedNode = tv.Nodes["101"];
            PanelSession.Modal(() => PanelSession.Menu(tv, "previewToolStripMenuItem"), f => { f.AcceptButton.PerformClick(); return true; });
            string file = ReportingSettings.ReportingAutoTextPath + "AT101.doc";
            // The preview copies the entry's .doc and .xml files into ReportingAutoTextPath
            // unchanged.
            Assert.Equal(File.ReadAllBytes(TestHost.Config.DataFolder + "AutoTexts/AT101.doc"), File.ReadAllBytes(file));
            Assert.Equal(File.ReadAllText(TestHost.Config.DataFolder + "AutoTexts/AT101.xml"), File.ReadAllText(Path.ChangeExtension(file, ".xml")));
            // The event shows that the inserted file is the copied one, followed by the flags the
            // preview passes.
            Assert.Equal(new[] { "InsertAutoTextEvent(" + file + ",False,true)" }, s.Events.Raised);
        }
    }

    /// <summary>
    /// Deletes an entry owned only by this user without a question, and asks before deleting an
    /// entry shared with others.
    /// </summary>
    [Fact]
    public void AutoTextDeleteRemovesAnOwnEntryAndAsksForAShared()
    {
        using (PanelSession s = new PanelSession())
        {
            s.Open();
            s.Tab("tabPageAutoText");
            TreeView tv = s.Helper.AutoText.TreeView;
            tv.SelectedNode = tv.Nodes["101"];
            // Menu is called outside Modal, so this first delete must show no dialog, or the test
            // would block.
            PanelSession.Menu(tv, "deleteToolStripMenuItem");
            AutoText stored = new AutoText();
            stored.ReadXml(TestHost.Config.DataFolder + "AutoText.xml");
            // The entry and its person links are gone from the stored AutoText.xml as well as from
            // the tree.
            Assert.Null(stored.AUTO_TEXT.FindByAUTO_TEXT_KEY(101));
            Assert.Empty(stored.AUTO_TEXT_X_PERSON.Select("AUTO_TEXT_KEY = 101"));
            Assert.Equal(new[] { "Chest comparison", "No change (added by a user)", "Signature" }, PanelSession.Texts(tv.Nodes));

            // Entry 102 is linked to two users: answering No keeps it.
            tv.SelectedNode = tv.Nodes["102"];
            Assert.Equal(1, PanelSession.Answer(() => PanelSession.Menu(tv, "deleteToolStripMenuItem"), DialogResult.No));
            Assert.Equal(3, tv.Nodes.Count);
            Assert.Equal(2, s.Helper.AutoText.mDSAutoTextAll.AUTO_TEXT.FindByAUTO_TEXT_KEY(102).GetAUTO_TEXT_X_PERSONRows().Length);
        }
    }

    /// <summary>
    /// Creates a new AutoText entry through the dialog, checks how it is stored, and checks what
    /// both that entry and an edited one insert.
    /// </summary>
    [Fact]
    public void AutoTextNewEntryIsSavedAsTheUsersOwn()
    {
        using (PanelSession s = new PanelSession())
        {
            s.Watch("InsertAutoTextEvent");
            s.Open();
            s.Tab("tabPageAutoText");
            TreeView tv = s.Helper.AutoText.TreeView;
            PanelSession.Modal(() => PanelSession.Menu(tv, "newToolStripMenuItem"), f =>
            {
                // The text boxes are taken in the form's control order. The first receives the
                // name and the third the text.
                TextBox[] boxes = f.Controls.OfType<TextBox>().ToArray();
                boxes[0].Text = "Lungs clear";
                boxes[2].Text = "The lungs are clear.";
                f.AcceptButton.PerformClick();
                return true;
            });
            Assert.Contains("Lungs clear (added by me)", PanelSession.Texts(tv.Nodes));
            AutoText stored = new AutoText();
            stored.ReadXml(TestHost.Config.DataFolder + "AutoText.xml");
            AutoText.AUTO_TEXTRow row = stored.AUTO_TEXT.Cast<AutoText.AUTO_TEXTRow>().Single(r => r.NAME == "Lungs clear");
            // The stored row has key 303, owner 1001, type 1 and the typed text, and the owner is
            // its only linked radiologist.
            Assert.Equal(new object[] { 303m, 1001m, 1m, "The lungs are clear." }, new object[] { row.AUTO_TEXT_KEY, row.OWNER_PERSON_KEY, row.AUTO_TEXT_TYPE_KEY, row.TEXT });
            Assert.Equal(1001m, row.GetAUTO_TEXT_X_PERSONRows().Single().RADIOLOGIST_PERSON_KEY);
            // Saved without a phonetic: no empty voice command.
            Assert.True(row.IsPHONETICNull());
            // Because the phonetic stayed null, no empty phrase was added to the speech grammar.
            Assert.DoesNotContain("", Speech.SpeechEngine.Instance.Grammar);

            // The new entry, and 101 after Edit changes its text, insert the text the dialog saved.
            tv.SelectedNode = tv.Nodes["101"];
            PanelSession.Modal(() => PanelSession.Menu(tv, "editToolStripMenuItem"), f =>
            {
                // Only the text box is changed, so entry 101 keeps its name.
                f.Controls.OfType<TextBox>().ToArray()[2].Text = "Heart size is normal.";
                f.AcceptButton.PerformClick();
                return true;
            });
            // Both inserts are called directly with the same flags. The assert on the .doc text
            // shows that each file holds the text the dialog saved.
            s.Helper.AutoText.Insert("303", true, false);
            s.Helper.AutoText.Insert("101", true, false);
            string file = ReportingSettings.ReportingAutoTextPath + "AT";
            Assert.Equal(new[] { "InsertAutoTextEvent(" + file + "303.doc,False,true)", "InsertAutoTextEvent(" + file + "101.doc,False,true)" }, s.Events.Raised);
            Assert.Equal("The lungs are clear.", WordHost.Document.Open(file + "303.doc").GetText(Story.Main));
            Assert.Equal("Heart size is normal.", WordHost.Document.Open(file + "101.doc").GetText(Story.Main));
        }
    }

    /// <summary>
    /// Lists the organisation's and the user's standard answers, and inserting the third one raises
    /// InsertNormalEvent with its key, then InsertNormalCompletedEvent.
    /// </summary>
    [Fact]
    public void StandardAnswersListTheUsersEntriesAndInsertRaisesTheNormalEvents()
    {
        using (PanelSession s = new PanelSession())
        {
            s.Watch("InsertNormalEvent", "InsertNormalCompletedEvent");
            s.Open();
            TreeView tv = s.Helper.StandardReport.TreeView;
            Assert.Equal(new[] { "Normal (organisation)", "Normal chest (organisation)", "Normal CT chest (added by me)", "Normal study (added by me)" }, PanelSession.Texts(tv.Nodes));
            s.Helper.StandardReport.Insert(tv.Nodes[2].Name, true, false);
            Assert.Equal(new[] { "InsertNormalEvent(201)", "InsertNormalCompletedEvent" }, s.Events.Raised);
        }
    }

    /// <summary>Searches in the panel's search form and inserts the first entry found; returns the result tree.</summary>
    static string[] Search(TreeBase aPanel, string aText)
    {
        // found stays null until a step reaches a form holding the results tree.
        string[] found = null;
        PanelSession.Modal(() => PanelSession.Menu(aPanel.TreeView, "searchToolStripMenuItem"), f =>
        {
            TreeView results = (TreeView)f.Controls.Find("tvSearchResults", false).FirstOrDefault();
            if (results == null)
            {
                Control text = PanelSession.Find<Control>(f, "tbxAutoTextDesc");
                if (text.Text != aText)
                {
                    text.Text = aText;
                    PanelSession.Find<Button>(f, "btnSearch").PerformClick();
                }
                return false;
            }
            Func<TreeNode, IEnumerable<string>> flat = null;
            // Flattens the results depth first, indenting two spaces per level. A root "All
            // Personal" with child "CT Chest" and grandchild "Normal chest" becomes "All
            // Personal", "  CT Chest", "    Normal chest".
            flat = n => new[] { n.Text }.Concat(n.Nodes.Cast<TreeNode>().SelectMany(c => flat(c).Select(t => "  " + t)));
            found = results.Nodes.Cast<TreeNode>().SelectMany(flat).ToArray();
            if (found.Length > 0)
                Assert.True(results.Nodes[0].Bounds.Top >= 0, "the result tree is laid out");
            // With no match, Insert (left enabled by the search before) does nothing.
            PanelSession.Menu(results, "insertToolStripMenuItem");
            return true;
        });
        return found;
    }

    /// <summary>
    /// Search matches names without regard to case ("CHEST" finds "Normal chest"), keeps the spaces
    /// in a term (" ct " finds only "Normal CT chest"), and inserts the first hit of each search.
    /// </summary>
    [Fact]
    public void SearchFormFindsByDescriptionAndInserts()
    {
        using (PanelSession s = new PanelSession())
        {
            s.Watch("InsertAutoTextEvent", "InsertNormalEvent", "InsertNormalCompletedEvent");
            s.Open();
            s.Tab("tabPageAutoText");
            Assert.Equal(new[] { "Normal chest (added by me)", "All Personal", "  CT Chest", "    Normal chest",
                "Chest comparison", "All Organizational", "  CT Chest", "    Chest comparison" }, Search(s.Helper.AutoText, "CHEST"));
            // The "(added by me)" / "(added by a user)" of the texts is not part of the names.
            Assert.Empty(Search(s.Helper.AutoText, "added"));
            Assert.Equal(new[] { "Normal CT chest (added by me)", "All Personal", "  CT Chest", "    Normal CT chest" }, Search(s.Helper.StandardReport, " ct "));
            // Only the two successful searches raise events: AutoText 101 from the first search
            // and standard answer 201 from the third.
            Assert.Equal(new[] { "InsertAutoTextEvent(" + ReportingSettings.ReportingAutoTextPath + "AT101.doc,False,true)", "InsertNormalEvent(201)", "InsertNormalCompletedEvent" }, s.Events.Raised);
        }
    }

    /// <summary>
    /// Checks decision tree inserts, the population deferred while the tree is hidden, and
    /// population before the tree has a window.
    /// </summary>
    [Fact]
    public void DecisionTreeInsertsTheChosenNormalAndWaitsWhileHidden()
    {
        using (PanelSession s = new PanelSession())
        {
            s.Watch("InsertNormalEvent", "InsertNormalCompletedEvent");
            s.Open();
            TreeView tv = PanelSession.Find<TreeView>(s.Helper.DecisionTree, "msDecisionTree");
            Label noData = PanelSession.Find<Label>(s.Helper.DecisionTree, "label1");
            Assert.Equal(new[] { "Normal CT chest", "No acute abnormality" }, PanelSession.Texts(tv.Nodes[0].Nodes));
            Assert.False(noData.Visible);
            tv.SelectedNode = tv.Nodes[0];
            // With the root selected, Insert raises nothing. Only the child node raises
            // InsertNormalEvent(204).
            PanelSession.Menu(tv, "insertToolStripMenuItem");
            tv.SelectedNode = tv.Nodes[0].Nodes[1];
            PanelSession.Menu(tv, "insertToolStripMenuItem");
            Assert.Equal(new[] { "InsertNormalEvent(204)", "InsertNormalCompletedEvent" }, s.Events.Raised);

            s.Tab("tabPageAutoText");
            // The tree is populated with 502 while hidden, so it keeps its old node until it is
            // shown. Once shown, it is empty and the no-data label is visible.
            s.Helper.DecisionTree.Populate(new List<decimal> { 502 });
            Assert.Single(tv.Nodes);
            s.Tab("tabPageDecisionTree");
            Assert.Empty(tv.Nodes);
            Assert.True(noData.Visible);

            // Populated before it has a window: its Load, when shown, keeps the tree built.
            r2ReportingController.Controls.DecisionTree early = new r2ReportingController.Controls.DecisionTree();
            early.Populate(new List<decimal> { 501 });
            s.Form.Controls.Add(early);
            PanelSession.Pump();
            // Controls.Find without a nested search is used, so the count covers only the tree
            // that is a direct child.
            Assert.Equal(new[] { 1 }, early.Controls.Find("msDecisionTree", false).Select(c => ((TreeView)c).Nodes.Count));
        }
    }

    /// <summary>
    /// Lists the active procedure's template and the study series template, inserts the series one
    /// (802), and drops the series template once the series key is null.
    /// </summary>
    [Fact]
    public void TemplatesListTheActiveProcedureAndSeriesTemplatesAndInsert()
    {
        using (PanelSession s = new PanelSession())
        {
            s.Watch("InsertTemplateEvent", "InsertTemplateCompletedEvent");
            s.Open();
            s.Tab("tabPageAutoText");
            TreeView tv = PanelSession.Find<TreeView>(s.Helper.Template, "tvTemplates");
            Assert.Equal(new[] { "(501) CT Chest - CT chest standard", "Chest series - Chest series standard" }, PanelSession.Texts(tv.Nodes));
            tv.SelectedNode = tv.Nodes[1];
            // Insert is run from the Template control's own context menu, not from the tree's
            // menu.
            PanelSession.Menu(s.Helper.Template, "insertToolStripMenuItem");
            Assert.Equal(new[] { "InsertTemplateEvent(802)", "InsertTemplateCompletedEvent" }, s.Events.Raised);
            // The next exam has no study series: no series templates are left from this one.
            s.Context.DSC.spsDetail.REQUESTED_PROCEDURE[0].SetSTUDY_SERIES_KEYNull();
            s.Helper.RPTTemplateSelector.Populate(s.Context, TestHost.Config.DocumentTypeDiagnosticReport);
            Assert.Equal(new[] { "(501) CT Chest - CT chest standard" }, PanelSession.Texts(tv.Nodes));
        }
    }

    /// <summary>
    /// A saved report refuses a template insert when it has an addendum or a first verifier.
    /// Otherwise it asks about replacement and inserts only after Yes.
    /// </summary>
    [Fact]
    public void TemplateInsertChecksAddendumSignOffAndReplacement()
    {
        using (PanelSession s = new PanelSession())
        {
            s.Watch("InsertTemplateEvent", "InsertTemplateCompletedEvent");
            // A saved report (REPORT_KEY > 0) loaded from the exam's files.
            File.WriteAllText(TestHost.Config.DataFolder + "Exam/ReportDetail.xml", "<ReportDetail><REPORT REPORT_KEY=\"55\" FORMAT=\"XML\" /></ReportDetail>");
            s.Open();
            s.Tab("tabPageAutoText");
            TreeView tv = PanelSession.Find<TreeView>(s.Helper.Template, "tvTemplates");
            tv.SelectedNode = tv.Nodes[0];
            List<string> asked = new List<string>();
            DialogResult answer = DialogResult.No;
            // The hook records each message text and returns the current value of answer, so the
            // fourth insert sees Yes.
            MessageBoxCS.Answer = (text, caption, buttons) => { asked.Add(text); return answer; };
            ReportDetail.REPORTRow report = s.Context.DSC.reportDetail.REPORT[0];
            report.ADDENDUM = "Y";
            PanelSession.Menu(s.Helper.Template, "insertToolStripMenuItem");
            report.ADDENDUM = "N";
            report.VERIFIED1_BY_RESOURCE_ID_KEY = 5;
            PanelSession.Menu(s.Helper.Template, "insertToolStripMenuItem");
            report.SetVERIFIED1_BY_RESOURCE_ID_KEYNull();
            PanelSession.Menu(s.Helper.Template, "insertToolStripMenuItem");
            answer = DialogResult.Yes;
            PanelSession.Menu(s.Helper.Template, "insertToolStripMenuItem");
            string replace = "Would you like to replace the current document with the selected template?";
            Assert.Equal(new[] { "You cannot change the template on a report that contains an addendum.",
                "You cannot change the template on an exam that has been signed off.", replace, replace }, asked);
            // Of the four attempts, only the last raises events, inserting template 801.
            Assert.Equal(new[] { "InsertTemplateEvent(801)", "InsertTemplateCompletedEvent" }, s.Events.Raised);
        }
    }
}

/// <summary>The report sections tree and the field editor.</summary>
public class PanelFieldTests
{
    /// <summary>
    /// Lists the root nodes of the UltraTree only.
    /// </summary>
    static string[] Texts(UltraTree aTree)
    {
        return aTree.Nodes.Cast<UltraTreeNode>().Select(n => n.Text).ToArray();
    }

    /// <summary>
    /// The sections tree fills only when the director raises its reload events, follows deletes and
    /// first-input moves, and clears on close.
    /// </summary>
    [Fact]
    public void SectionsReloadOnTheDirectorsEventsAndClearOnClose()
    {
        using (PanelSession s = new PanelSession())
        {
            s.Open();
            s.Tab("tabPageAutoText");
            UltraTree tree = (UltraTree)s.Helper.DocumentMapViewer.Controls[0];
            UserInputField findings = s.Add(new UserInputField { Name = "Findings", DisplayText = "none" });
            JumpPointField size = s.Add(new JumpPointField { Name = "Size", DisplayText = "size", VoiceEnabled = true });
            s.Add(new DataField { Name = "ExamNumber", DisplayText = "{ExamNumber}" });
            // Adding fields alone does not reload the tree.
            Assert.Empty(Texts(tree));
            // An empty file name ends an auto text insertion.
            s.Director.InsertAutoText("", true, true);
            Assert.Equal(new[] { "Findings" }, Texts(tree));
            UltraTreeNode node = tree.Nodes[0].Nodes[0];
            Assert.Equal("Size", node.Text);
            // The voice-enabled jump point gets one left image and one right image.
            Assert.Equal(new[] { 1, 1 }, new[] { node.LeftImages.Count, node.RightImages.Count });
            TreeNode shown = ((TreeView)tree.Controls[0]).Nodes[0];
            // Collapsing the shown root has no effect. The node stays expanded.
            shown.Collapse();
            Assert.True(shown.IsExpanded);

            // "delete field" on Findings takes the jump point within it, from the map and the tree.
            s.Rs.MoveToField(findings);
            // The deleted Findings is still returned by GetJumpPoints, while its nested Size is
            // gone.
            s.Director.DeleteField(null, EventArgs.Empty);
            Assert.Equal(new[] { findings }, s.Director.GetJumpPoints());
            Assert.False(tree.Nodes[0].HasNodes);
            s.Rs.Document.Select(Story.Main, 0, 0);
            // From the start of the main text, MoveToFirstUserInput(false) lands on Findings.
            s.Helper.MoveToFirstUserInput(false);
            Assert.Same(findings, s.Rs.GetCurrentField());
            // A first root "Addendum" with no fields within is itself the first input.
            findings.Name = "Addendum";
            s.Helper.MoveToFirstUserInput(true);
            Assert.Same(findings, s.Rs.GetCurrentField());

            s.Director.Close(9001);
            // Context is cleared because the exam is already closed, so Dispose does not close it
            // again.
            s.Context = null;
            Assert.Empty(Texts(tree));
        }
    }

    /// <summary>
    /// The tree orders fields by text position, a click moves to the field, and a click after a
    /// field's text is gone drops that field.
    /// </summary>
    [Fact]
    public void SectionsClickMovesToTheFieldAndDropsOneGoneFromTheDocument()
    {
        using (PanelSession s = new PanelSession())
        {
            s.Open();
            s.Tab("tabPageAutoText");
            UltraTree tree = (UltraTree)s.Helper.DocumentMapViewer.Controls[0];
            // Added in the reverse of their order in the text: the tree sorts them by position.
            s.Rs.Document.Replace(Story.Main, 0, 0, "Text.");
            s.Rs.Document.Select(Story.Main, 5, 5);
            UserInputField conclusion = s.Add(new UserInputField { Name = "Conclusion", DisplayText = "none" });
            s.Rs.Document.Select(Story.Main, 0, 0);
            UserInputField technique = s.Add(new UserInputField { Name = "Technique", DisplayText = "none" });
            // The Refresh menu item is found by its text and reloads the tree.
            s.Helper.DocumentMapViewer.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Refresh").PerformClick();
            Assert.Equal(new[] { "Technique", "Conclusion" }, Texts(tree));

            Field selected = null;
            s.Helper.DocumentMapViewer.FieldSelected += (o, f) => selected = f;
            s.Rs.Document.Select(Story.Main, 0, 0);
            // With roots Technique and Conclusion, index 1 is Conclusion. The click raises
            // FieldSelected and moves the cursor there.
            PanelSession.Click(tree, 1);
            Assert.Same(conclusion, selected);
            Assert.Same(conclusion, s.Rs.GetCurrentField());

            // The user deletes Technique's whole text.
            s.Rs.Document.Replace(Story.Main, 0, s.Rs.Document["START" + technique.Id].End, "");
            // Clicking the gone field shows one message, then removes the field from both the tree
            // and the document map.
            Assert.Equal(1, PanelSession.Answer(() => PanelSession.Click(tree, 0)));
            Assert.Equal(new[] { "Conclusion" }, Texts(tree));
            Assert.DoesNotContain(technique, s.Rs.DocumentMap.Fields);
        }
    }

    /// <summary>Chooses the type (and name) in the editor and clicks Insert; true when refused with a message.</summary>
    static bool Refused(JumpPointControl aEditor, string aType, string aName = null)
    {
        PanelSession.Find<ComboBox>(aEditor, "cmbFieldType").SelectedItem = aType;
        if (aName != null)
            PanelSession.Find<MaskedTextBox>(aEditor, "txtName").Text = aName;
        return PanelSession.Answer(() => PanelSession.Find<Button>(aEditor, "btnInsert").PerformClick()) == 1;
    }

    static JumpPointControl Editor(PanelSession s, Form aForm)
    {
        // The editor is shown before Wp is set, and the pump lets both take effect.
        JumpPointControl editor = new JumpPointControl { Dock = DockStyle.Fill };
        aForm.Controls.Add(editor);
        aForm.Show();
        editor.Wp = s.Rs;
        PanelSession.Pump();
        return editor;
    }

    /// <summary>
    /// Walks the insert rules in order. Jump points need an enclosing field, user inputs cannot
    /// nest, InternalField and the Header are refused, and data fields need a source.
    /// </summary>
    [Fact]
    public void FieldEditorInsertsByThePlacementRules()
    {
        using (PanelSession s = new PanelSession())
        using (Form form = new Form())
        {
            s.Open();
            JumpPointControl ed = Editor(s, form);
            // Outside any field, JumpPointField is refused, while UserInputField Findings is
            // accepted.
            Assert.True(Refused(ed, "JumpPointField", "Size"));
            Assert.False(Refused(ed, "UserInputField", "Findings"));
            s.Rs.MoveToStartOfField();
            // Inside Findings, a nested user input and an InternalField are refused, while the
            // jump point Size is accepted.
            Assert.True(Refused(ed, "UserInputField", "Other"));
            Assert.True(Refused(ed, "InternalField"));
            Assert.False(Refused(ed, "JumpPointField", "Size"));
            s.Rs.MoveToStartOfField();
            // The Exam data window offers no valid node here: its source list stays empty.
            s.Rs.ValidNodes = new List<string> { "Report.Summary" };
            Assert.True(Refused(ed, "DataField"));
            s.Rs.Document.Select(Story.Header, 0, 0);
            Assert.True(Refused(ed, "UserInputField", "Head"));
            // The data sources are the controls of STND_REPORT_ITEMS.dwc.
            PanelSession.Find<ComboBox>(ed, "cmbFieldType").SelectedItem = "DataField";
            PanelSession.Find<ComboBox>(ed, "cmbContainer").SelectedItem = "Report";
            PanelSession.Find<ComboBox>(ed, "cmbDataSource").SelectedItem = "Summary";
            // With Report and Summary chosen, the data field is accepted. The cursor is still in
            // the Header, so that is the area it records.
            Assert.False(Refused(ed, "DataField"));
            // On either edge of Findings, outside its brackets, the cursor is not in it.
            s.Rs.Document.Select(Story.Main, 10, 10);
            Assert.False(Refused(ed, "UserInputField", "Impression"));
            s.Rs.Document.Select(Story.Main, 0, 0);
            Assert.False(Refused(ed, "UserInputField", "Technique"));

            List<Field> fields = s.Rs.DocumentMap.Fields;
            Assert.Equal(new[] { "UserInputField Findings", "JumpPointField Size", "DataField Summary", "UserInputField Impression", "UserInputField Technique" }, fields.Select(f => f.GetType().Name + " " + f.Name));
            Assert.Equal(new[] { null, fields[0].Id, null, null, null }, fields.Select(f => f.ParentID));
            // Technique at 0 shifts Findings to 5, and Impression follows it, giving
            // "[...][[...]...][...]".
            Assert.Equal("[...][[...]...][...]", s.Rs.Document.GetText(Story.Main));
            // The START range of Findings covers only its own text, with Size inside.
            Assert.Equal("[[...]...]", s.Rs.Document.GetText(s.Rs.Document["START" + fields[0].Id]));
            DataField data = (DataField)fields[2];
            Assert.Equal(new object[] { "Report", "Summary", "{Summary}", DocumentArea.Header }, new object[] { data.DataWindow, data.XPathExpression, data.DisplayText, data.DocumentArea });

            // Owned by the main shell while it shows another context, the editor inserts as outside it.
            using (Form owned = new Form { Owner = new MainShell { curContext = new Panel() } })
            {
                s.Rs.MoveToField(fields[0]);
                s.Rs.MoveToEndOfField();
                // The cursor is at the end of Findings, inside it. Even so, the jump point from
                // the owned editor is accepted.
                Assert.False(Refused(Editor(s, owned), "JumpPointField", "Depth"));
            }
        }
    }

    /// <summary>
    /// Selects Size in the editor's own tree, renames it through Update keeping its parent, sees a
    /// nameless update refused without loss, and then removes it.
    /// </summary>
    [Fact]
    public void FieldEditorEditsTheSelectedFieldThenUpdatesAndRemovesIt()
    {
        using (PanelSession s = new PanelSession())
        using (Form form = new Form())
        {
            s.Open();
            UserInputField findings = s.Add(new UserInputField { Name = "Findings", DisplayText = "none" });
            s.Add(new JumpPointField { Name = "Size", DisplayText = "size" });
            JumpPointControl ed = Editor(s, form);
            UltraTree tree = (UltraTree)PanelSession.Find<Control>(ed, "documentMapViewer1").Controls[0];
            Button update = PanelSession.Find<Button>(ed, "btnUpdate");
            MaskedTextBox name = PanelSession.Find<MaskedTextBox>(ed, "txtName");
            // Index 1 is Size, the child of the single root Findings. Update stays disabled until
            // a value changes.
            PanelSession.Click(tree, 1);
            Assert.Equal(new object[] { "JumpPointField", "Size", false }, new object[] { PanelSession.Find<ComboBox>(ed, "cmbFieldType").SelectedItem, name.Text, update.Enabled });
            name.Text = "Width";
            Assert.True(update.Enabled);
            update.PerformClick();
            Assert.Equal(new[] { "Findings", "Width" }, s.Rs.DocumentMap.Fields.Select(f => f.Name));
            Assert.Equal(findings.Id, s.Rs.DocumentMap.Fields[1].ParentID);
            // An update whose insert is refused (no name) keeps the field.
            PanelSession.Click(tree, 1);
            name.Text = "";
            // The refused update shows one message and leaves Width in place.
            Assert.Equal(1, PanelSession.Answer(() => update.PerformClick()));
            Assert.Equal(new[] { "Findings", "Width" }, s.Rs.DocumentMap.Fields.Select(f => f.Name));

            PanelSession.Click(tree, 1);
            // Remove deletes the selected field and leaves Findings.
            PanelSession.Find<Button>(ed, "btnRemove").PerformClick();
            Assert.Equal(new[] { "Findings" }, s.Rs.DocumentMap.Fields.Select(f => f.Name));
        }
    }
}
