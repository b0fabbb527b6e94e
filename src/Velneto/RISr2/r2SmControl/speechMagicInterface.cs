/*
 * Wraps the speech engine as a single recording system. Recording on an alias turns engine
 * listening on, and results come back through OnRecognized. Dictation is typed at the report's
 * selection and logged per alias, so ScratchThat and UndoScratch can take it back or retype it.
 * Command phrases are matched against fixed tables, the loaded voice commands and the "go to"
 * field phrases, and are raised as static events. The engine grammar is rebuilt from those sources
 * whenever one changes. When the last stream stops recording, the current alias's log goes to a
 * .srr file and queued non-vocal commands run.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Devices;
using Speech;
using WordHost;
using WordProxyInf;
using Velneto.RISr2.DictationControl;
using Velneto.RISr2.r2Common.Event_Handlers.EventHandlers;

namespace Velneto.RISr2.r2SmControl
{
    /// <summary>
    /// The speech recording system: it records like the others while the speech engine listens,
    /// types the dictation into the report at the cursor, and turns the recognised voice commands
    /// into its events. There is one until CleanUp.
    /// </summary>
    public class speechMagicInterface : IRecordingSystem
    {
        /// <summary>
        /// A loaded voice command. Phonetic is the lower-cased phrase put in the grammar and
        /// matched on recognition. Key is passed to InsertAutoText or InsertNormal, and Name
        /// becomes the tree tooltip. Category stays null until SetAutoTextCommandsCategories fills
        /// it.
        /// </summary>
        private class VoiceCommand
        {
            public string Name, Key, Phonetic, Category;
        }

        /// <summary>A piece of dictation and where it was typed (Start -1: not in the document).</summary>
        private class Dictated
        {
            public Story Story;
            /// <summary>
            /// Type sets Start to where the text went. Entries logged without a writable report,
            /// read back from a .srr file, or marking an addendum keep -1, so ScratchThat and
            /// UndoScratch change only the log for them.
            /// </summary>
            public int Start = -1;
            public string Text;
        }

        /// <summary>An alias's dictation, and what ScratchThat took back from it.</summary>
        private class Recognition
        {
            /// <summary>
            /// Dictated is the log in recognition order. Scratched is a stack of entries taken off
            /// its end, and it is cleared as soon as new dictation arrives.
            /// </summary>
            public readonly List<Dictated> Dictated = new List<Dictated>(), Scratched = new List<Dictated>();
        }

        #region Events

        public static event StringEventHandler InsertAutoText, InsertNormal;

        /// <summary>
        /// These events are static, so their handlers outlive CleanUp and also serve the next
        /// instance; the three instance events below do not.
        /// </summary>
        public static event EventHandler ShowReportEvent, ShowDataWindowEvent, WCISEvent, DiagnoseEvent,
            SignReportEvent, SignNextReportEvent, SignOneReportEvent, SignOneNextReportEvent,
            SignTwoReportEvent, SignTwoNextReportEvent, SignThreeReportEvent, SignThreeNextReportEvent,
            ExamDoneWorklistEvent, TranscribedWorklistEvent, ScheduledWorklistEvent, OrderedWorklistEvent, DictatedWorklistEvent,
            CancelReportEvent, ApplyReportEvent, OKReportEvent, AddendReportEvent,
            DictatedReportEvent, DictatedNextEvent, NextReportEvent, PreviousReportEvent,
            ReportingHelperEvent, InsertImagesEvent, StartAudioWizardEvent,
            MoveToEndEvent, MoveToStartOfFieldEvent, MoveToNextEndEvent, DeleteFieldEvent,
            AudioWizardCompleteEvent, AudioErrorThresholdExceededEvent, BeforeRecording, BeforeStopRecording;

        public static event StringEventHandler RecognizerChangedEvent, SendKeysEvent, ShowPreviewEvent, ShowCommandEvent,
            RaiseErrorEvent, RaiseWarningEvent, MoveToNamedFieldEvent;

        /// <summary>
        /// true steps to the next field, false to the previous one.
        /// </summary>
        public static event BooleanEventHandler MoveToFieldEvent;

        public event EventHandler OnSpeechAccuracyTrainerEnd, OnPersonalLexiconManagerEnd, OnNonVocalCommandSAInsertEvent;

        #endregion

        /// <summary>
        /// Prefix of every field phrase in the grammar. OnRecognized strips it to get the name for
        /// MoveToNamedFieldEvent, e.g. "go to impression" gives "impression".
        /// </summary>
        private const string GoTo = "go to ";

        /// <summary>The spoken commands that raise an event of the same meaning.</summary>
        private static readonly Dictionary<string, Func<EventHandler>> sCommands = new Dictionary<string, Func<EventHandler>>
        {
            { "show report", () => ShowReportEvent }, { "show data window", () => ShowDataWindowEvent },
            { "what can i say", () => WCISEvent }, { "diagnose", () => DiagnoseEvent },
            { "sign report", () => SignReportEvent }, { "sign and next", () => SignNextReportEvent },
            { "sign level one", () => SignOneReportEvent }, { "sign level one and next", () => SignOneNextReportEvent },
            { "sign level two", () => SignTwoReportEvent }, { "sign level two and next", () => SignTwoNextReportEvent },
            { "sign level three", () => SignThreeReportEvent }, { "sign level three and next", () => SignThreeNextReportEvent },
            { "exam done worklist", () => ExamDoneWorklistEvent }, { "transcribed worklist", () => TranscribedWorklistEvent },
            { "scheduled worklist", () => ScheduledWorklistEvent }, { "ordered worklist", () => OrderedWorklistEvent },
            { "dictated worklist", () => DictatedWorklistEvent },
            { "cancel report", () => CancelReportEvent }, { "apply report", () => ApplyReportEvent },
            { "ok report", () => OKReportEvent }, { "addend report", () => AddendReportEvent },
            { "dictated report", () => DictatedReportEvent }, { "dictated and next", () => DictatedNextEvent },
            { "next report", () => NextReportEvent }, { "previous report", () => PreviousReportEvent },
            { "reporting helper", () => ReportingHelperEvent }, { "insert images", () => InsertImagesEvent },
            { "start audio wizard", () => StartAudioWizardEvent },
            { "go to end", () => MoveToEndEvent }, { "go to start", () => MoveToStartOfFieldEvent },
            { "go to next end", () => MoveToNextEndEvent }, { "delete field", () => DeleteFieldEvent }
        };

        /// <summary>
        /// These phrases are sent as SendKeys-style key strings through SendKeysEvent instead of
        /// being raised as events.
        /// </summary>
        private static readonly Dictionary<string, string> sKeys = new Dictionary<string, string> { { "press enter", "{ENTER}" }, { "press tab", "{TAB}" } };

        /// <summary>
        /// The fixed part of the grammar: every sCommands and sKeys phrase plus four phrases
        /// handled directly in OnRecognized. It also fills the Commands branch of the grammar tree.
        /// </summary>
        private static readonly string[] sPhrases = sCommands.Keys.Concat(sKeys.Keys)
            .Concat(new[] { "next field", "previous field", "scratch that", "undo scratch" }).ToArray();

        /// <summary>
        /// Created by getInstance, and cleared by CleanUp only when it is that instance.
        /// </summary>
        private static speechMagicInterface _instance;

        /// <summary>
        /// The constructor subscribes to this shared engine and CleanUp unsubscribes.
        /// </summary>
        private readonly SpeechEngine mEngine = SpeechEngine.Instance;
        private readonly List<VoiceCommand> mVoiceCommands = new List<VoiceCommand>();
        private readonly List<string> mNamedFields = new List<string>();
        /// <summary>
        /// The "" entry exists from the start so Current works before any openNew.
        /// </summary>
        private readonly Dictionary<string, Recognition> mRecognitions = new Dictionary<string, Recognition> { { "", new Recognition() } };
        /// <summary>
        /// Non-vocal commands held while recording; stop runs them in arrival order once no stream
        /// records.
        /// </summary>
        private readonly Queue<SpeechMagicNonVocalCommand> mQueued = new Queue<SpeechMagicNonVocalCommand>();
        /// <summary>
        /// While false, SetActiveRecognizer stores the choice but keeps both engine recognizers
        /// off.
        /// </summary>
        private bool mRecognizersReady;
        private string mUser;
        /// <summary>The alias recorded last, or opened since while none records ("" before any); Current is its recognition.</summary>
        private string mAlias = "";
        private IReportingSystem mReportingSystem;

        /// <summary>A microphone level below this, while recording, counts as an audio error.</summary>
        public int mAudioWarningThreshold;
        /// <summary>The loaded profile (XML); null until LoadProfile.</summary>
        public string mUserProfile;
        /// <summary>The folder of the reporting files (set by the director).</summary>
        public string TempStoragePath;
        public EditModeType EditMode = EditModeType.Correction;

        /// <summary>The report the dictation is typed into; its voice enabled jump points make the "go to" grammar.</summary>
        public IReportingSystem ReportingSystem
        {
            get { return mReportingSystem; }
            set
            {
                mReportingSystem = value;
                // The new report's jump points replace the "go to" phrases and the grammar is
                // pushed to the engine again. A null report leaves no field phrases.
                RebuildNamedFieldGrammar();
            }
        }

        public static speechMagicInterface getInstance()
        {
            // Built on first call; after CleanUp the next call builds a fresh instance with new
            // subscriptions.
            return _instance ?? (_instance = new speechMagicInterface());
        }

        private speechMagicInterface()
        {
            // Recognition results and microphone levels arrive through these two handlers until
            // CleanUp detaches them.
            mEngine.Recognized += OnRecognized;
            AudioDevice.Instance.LevelChanged += OnLevel;
        }

        /// <summary>
        /// Starts as Both, so InitRecognizers turns on command and dictation unless another choice
        /// was stored earlier.
        /// </summary>
        public Recognizer ActiveRecognizer { get; private set; } = Recognizer.Both;

        public PhilipsState State
        {
            // Takes the state of the first stream that is not stopped and casts it by numeric
            // value. With every stream stopped or none open, FirstOrDefault yields
            // default(AudioState), whose value 0 casts to Stopped.
            get { return (PhilipsState)Streams.Select(s => s.Value.State).FirstOrDefault(s => s != AudioState.Stopped); }
        }

        public bool AutoPunctuation
        {
            get { return mEngine.AutoPunctuation; }
            set { mEngine.AutoPunctuation = value; }
        }

        public bool IsRecording()
        {
            // True when any open stream records, whichever alias it belongs to.
            return Streams.Any(s => s.Value.State == AudioState.Recording);
        }

        public override bool[] DependencyCheck()
        {
            // Two flags in a fixed order: audio device present, then speech engine installed.
            return new[] { AudioDevice.Instance.Present, mEngine.Installed };
        }

        #region Profile

        public bool LoadProfile(string aXmlProfile, string aUser)
        {
            // Only the engine's answer decides success. On failure, mUser and mUserProfile keep
            // their earlier values.
            if (!mEngine.LoadProfile(aUser))
            {
                RaiseErrorEvent?.Invoke("The speech profile of " + aUser + " could not be loaded.");
                return false;
            }
            mUser = aUser;
            // A null profile is stored as "", so after a successful load mUserProfile is not null.
            mUserProfile = aXmlProfile ?? "";
            return true;
        }

        public bool IsUserInCache()
        {
            return mEngine.CachedUsers.Contains(mUser);
        }

        public bool Synchronize()
        {
            return mEngine.Synchronize(mUser);
        }

        public void SynchronizeCache(string aContext)
        {
            mEngine.SynchronizeCache();
        }

        public void IsTrainingPossibleReportingMenu()
        {
            // Without a loaded user nothing runs and the end event is not raised. Otherwise the
            // event follows RunTool's return.
            if (mUser == null) return;
            mEngine.RunTool("AccuracyTrainer");
            OnSpeechAccuracyTrainerEnd?.Invoke(this, EventArgs.Empty);
        }

        public void RunPersonalLexiconManager()
        {
            mEngine.RunTool("PersonalLexiconManager");
            // Raised after RunTool returns, whether or not a user is loaded.
            OnPersonalLexiconManagerEnd?.Invoke(this, EventArgs.Empty);
        }

        public override void StartInitialTraining()
        {
            mEngine.RunTool("InitialTraining");
        }

        protected override void AudioWizardDone()
        {
            AudioWizardCompleteEvent?.Invoke(this, EventArgs.Empty);
        }

        public void RegisterForAdaptation(string aAlias)
        {
            // Only an existing result file beside the alias's audio is added. An alias without a
            // stream gives null and is skipped.
            string srr = SrrFile(aAlias);
            if (srr != null && File.Exists(srr)) mEngine.Adaptations.Add(srr);
        }

        #endregion

        #region Recording

        public override void openNew(string aFile, string aAlias)
        {
            base.openNew(aFile, aAlias);
            // While any stream records, mAlias keeps pointing at the recording alias so its
            // dictation stays in its own log. Otherwise the newly opened alias becomes current.
            if (!IsRecording()) mAlias = aAlias;
            // Reopening an alias discards its earlier log and scratch stack.
            mRecognitions[aAlias] = new Recognition();
        }

        public override bool record(string aAlias)
        {
            // An alias with no open stream cannot record. Nothing is raised and listening is left
            // as it was.
            if (Stream(aAlias) == null) return false;
            BeforeRecording?.Invoke(this, EventArgs.Empty);
            // mAlias switches before recording starts, so results arriving at once are logged
            // under this alias.
            mAlias = aAlias;
            // The engine listens exactly when the base reports that recording started, and that
            // result is returned.
            mEngine.Listening = base.record(aAlias);
            return mEngine.Listening;
        }

        /// <summary>When recording stops, the recognition result is written and the queued commands run.</summary>
        public override void stop(string aAlias)
        {
            // Whether anything recorded is captured before base.stop changes the stream states.
            bool recording = IsRecording();
            if (recording) BeforeStopRecording?.Invoke(this, EventArgs.Empty);
            base.stop(aAlias);
            // Nothing more happens if nothing recorded or another stream still records. Listening,
            // the result file and queued commands all wait for the last stream to stop.
            if (!recording || IsRecording()) return;
            mEngine.Listening = false;
            string srr = SrrFile(mAlias);
            // Writes the log of mAlias, which need not be aAlias. Each entry is trimmed and
            // written as its own line, replacing any earlier file, and PostRecoveryLoading reads
            // these lines back.
            if (srr != null) File.WriteAllLines(srr, Current.Dictated.Select(d => d.Text.Trim()));
            while (mQueued.Count > 0) Run(mQueued.Dequeue());
        }

        /// <summary>The recognition of mAlias.</summary>
        private Recognition Current
        {
            // Looked up on each use, so it follows mAlias as record and openNew change it.
            get { return mRecognitions[mAlias]; }
        }

        /// <summary>The recognition result file beside the alias's audio file.</summary>
        private string SrrFile(string aAlias)
        {
            AudioStream s = Stream(aAlias);
            // Uses the audio file's path with the extension swapped, e.g. a1.wav gives a1.srr;
            // null when the alias has no stream.
            return s == null ? null : Path.ChangeExtension(s.File, ".srr");
        }

        public void RecordFromFile(string aFile)
        {
            mEngine.RecognizeFile(aFile);
        }

        public void CleanWaveFile(string aSRR, string aInFile, string aOutFile)
        {
            mEngine.CleanWave(aInFile, aOutFile);
        }

        public void QueueNonVocalCommand(SpeechMagicNonVocalCommand aCommand)
        {
            // During recording the command waits in mQueued until the last stream stops; otherwise
            // it runs immediately.
            if (IsRecording()) mQueued.Enqueue(aCommand);
            else Run(aCommand);
        }

        private void Run(SpeechMagicNonVocalCommand aCommand)
        {
            if (aCommand == SpeechMagicNonVocalCommand.InsertingSection)
                OnNonVocalCommandSAInsertEvent?.Invoke(this, EventArgs.Empty);
        }

        private void OnLevel(int aLevel)
        {
            // Only levels while recording count. Every reading below the threshold raises both the
            // warning text and the threshold event again.
            if (!IsRecording() || aLevel >= mAudioWarningThreshold) return;
            RaiseWarningEvent?.Invoke("The microphone level is too low.");
            AudioErrorThresholdExceededEvent?.Invoke(this, EventArgs.Empty);
        }

        #endregion

        #region Recognizers and grammars

        public void InitRecognizers()
        {
            // The flag is set first so that SetActiveRecognizer really enables the engine
            // recognizers.
            mRecognizersReady = true;
            UpdateGrammar();
            SetActiveRecognizer(ActiveRecognizer);
        }

        public void CloseRecognizers()
        {
            mRecognizersReady = false;
            // Both recognizers go off. ActiveRecognizer is kept, so a later InitRecognizers
            // restores the same choice.
            mEngine.CommandActive = mEngine.DictationActive = false;
        }

        /// <summary>The command recognizer hears only the grammar; dictation hears the grammar and free text.</summary>
        public void SetActiveRecognizer(Recognizer aRecognizer)
        {
            ActiveRecognizer = aRecognizer;
            // Command recognition is on whenever recognizers are ready, and dictation only for
            // Dictation or Both. E.g. Command after InitRecognizers gives CommandActive true and
            // DictationActive false.
            mEngine.CommandActive = mRecognizersReady;
            mEngine.DictationActive = mRecognizersReady && aRecognizer != Recognizer.Command;
            // Listeners receive the enum name, e.g. "Dictation".
            RecognizerChangedEvent?.Invoke(aRecognizer.ToString());
        }

        /// <summary>Adds (or with aRemove removes) voice commands given as rows of {name, key, phonetic, type key}.</summary>
        public void CreateAutoTextCommands(string[,] aValues, bool aRemove, decimal aOwner)
        {
            // Each row first removes any command with the same key, so re-adding a key replaces it
            // instead of duplicating it. With aRemove, rows only remove.
            for (int i = 0; i < aValues.GetLength(0); i++)
            {
                string key = aValues[i, 1];
                mVoiceCommands.RemoveAll(c => c.Key == key);
                // Trimming and lower-casing matches OnRecognized, which lower-cases the heard
                // phrase and compares with ==, e.g. " Chest Normal " is stored as "chest normal".
                if (!aRemove)
                    mVoiceCommands.Add(new VoiceCommand { Name = aValues[i, 0], Key = key, Phonetic = aValues[i, 2].Trim().ToLowerInvariant() });
            }
            // The grammar is rebuilt once after all rows.
            UpdateGrammar();
        }

        /// <summary>Gives the category ("AUTOTEXT", "NORMALS") to the voice commands added since the last call.</summary>
        public void SetAutoTextCommandsCategories(string aCategory)
        {
            // Only uncategorised commands are tagged, so a call after each CreateAutoTextCommands
            // batch tags just that batch. A command re-added by key is null again and takes the
            // new category.
            foreach (VoiceCommand c in mVoiceCommands.Where(c => c.Category == null))
                c.Category = aCategory;
        }

        public void ResetVoiceCommands()
        {
            mVoiceCommands.Clear();
            UpdateGrammar();
        }

        /// <summary>The "go to" grammar: the voice enabled jump points of the report.</summary>
        public void RebuildNamedFieldGrammar()
        {
            mNamedFields.Clear();
            // Only voice enabled jump points with a phonetic name count, lower-cased. Without a
            // report or map the list stays empty.
            if (ReportingSystem != null && ReportingSystem.DocumentMap != null)
                mNamedFields.AddRange(ReportingSystem.DocumentMap.JumpPoints
                    .Where(f => f.VoiceEnabled && !string.IsNullOrEmpty(f.NamePhonetic)).Select(f => f.NamePhonetic.ToLowerInvariant()));
            UpdateGrammar();
        }

        public void InsertJumpPoint(string aName, string aGOTOName, string aPhonetic, string aDisplayName, object aWordDoc, string aFilePath)
        {
            // An empty phonetic falls back to the field name, lower-cased like
            // RebuildNamedFieldGrammar. Repeats in the list collapse in the grammar's HashSet.
            mNamedFields.Add((aPhonetic == "" ? aName : aPhonetic).ToLowerInvariant());
            UpdateGrammar();
        }

        private void UpdateGrammar()
        {
            // A fresh case-insensitive set of all phrases replaces the engine grammar each time. A
            // phrase found in two sources appears once.
            mEngine.Grammar = new HashSet<string>(sPhrases.Concat(mNamedFields.Select(f => GoTo + f))
                .Concat(mVoiceCommands.Select(c => c.Phonetic)), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>Fills the tree with what can be said: the commands, the fields and each voice command category.</summary>
        public void AddGrammarsToGrammarForm(GrammarForm aGrammarForm, bool aExpand)
        {
            // Each call appends branches to those already in the tree; GrammarForm.Clear empties
            // it.
            AddGrammar(aGrammarForm, "Commands", sPhrases.Select(p => new TreeNode(p)));
            AddGrammar(aGrammarForm, "Fields", mNamedFields.Select(f => new TreeNode(GoTo + f)));
            // Commands without a category fall under a branch with an empty name. Each node's
            // tooltip is the command name and its Tag is the key.
            foreach (IGrouping<string, VoiceCommand> g in mVoiceCommands.GroupBy(c => c.Category ?? ""))
                AddGrammar(aGrammarForm, g.Key, g.Select(c => new TreeNode(c.Phonetic) { ToolTipText = c.Name, Tag = c.Key }));
            if (aExpand) aGrammarForm.TreeView.ExpandAll();
        }

        private static void AddGrammar(GrammarForm aGrammarForm, string aName, IEnumerable<TreeNode> aNodes)
        {
            TreeNode[] nodes = aNodes.ToArray();
            // Empty groups add no branch, e.g. a report without voice enabled jump points shows no
            // Fields node.
            if (nodes.Length > 0) aGrammarForm.TreeView.Nodes.Add(new TreeNode(aName, nodes));
        }

        public string[] PhoneticTranscribe(string aPhrase)
        {
            return mEngine.Transcribe(aPhrase);
        }

        private void OnRecognized(string aText, bool aCommand)
        {
            // Dictation path: preview the raw text, type it into the report and log it. It is
            // logged even without a writable report, with Start -1.
            if (!aCommand)
            {
                ShowPreviewEvent?.Invoke(aText);
                // Spacing is judged against the report before typing, e.g. cursor right after
                // "lungs" and "clear" heard gives " clear".
                string text = Spaced(aText);
                Current.Dictated.Add(Type(text) ?? new Dictated { Text = text });
                // New dictation ends the chance to undo earlier scratches.
                Current.Scratched.Clear();
                return;
            }
            ShowCommandEvent?.Invoke(aText);
            // Lower-cased because the tables below compare ordinally while the engine grammar
            // ignores case.
            string phrase = aText.ToLowerInvariant();
            // Looked up first but used only when no fixed table matches; the first command with
            // the phrase wins.
            VoiceCommand voiceCommand = mVoiceCommands.Find(c => c.Phonetic == phrase);
            Func<EventHandler> command;
            string keys;
            // Precedence: fixed events, key phrases, field stepping, scratch, undo scratch, voice
            // commands, then "go to" phrases, so a voice command phrased like a fixed command
            // never fires. The Func reads the event at call time, so handlers added later are
            // seen, and ?. skips an event with none.
            if (sCommands.TryGetValue(phrase, out command)) command()?.Invoke(this, EventArgs.Empty);
            else if (sKeys.TryGetValue(phrase, out keys)) SendKeysEvent?.Invoke(keys);
            else if (phrase == "next field" || phrase == "previous field") MoveToFieldEvent?.Invoke(phrase == "next field");
            else if (phrase == "scratch that") ScratchThat();
            else if (phrase == "undo scratch") UndoScratch();
            else if (voiceCommand != null) (voiceCommand.Category == "NORMALS" ? InsertNormal : InsertAutoText)?.Invoke(voiceCommand.Key);
            else if (phrase.StartsWith(GoTo)) MoveToNamedFieldEvent?.Invoke(phrase.Substring(GoTo.Length));
        }

        #endregion

        #region The report

        /// <summary>The text with a space before it where the cursor follows a word, as dictation is typed.</summary>
        private string Spaced(string aText)
        {
            Document doc = ReportingSystem?.Document;
            // A space is added only with an open report, a cursor past the story start and a
            // non-whitespace character before it. At position 0 or after a line end, none is
            // added.
            bool space = doc != null && doc.Selection.Start > 0 && !char.IsWhiteSpace(doc.GetText(doc.Selection.Story)[doc.Selection.Start - 1]);
            return space ? " " + aText : aText;
        }

        /// <summary>Types text over the selection of the report and puts the cursor after it; null without an open, writable report.</summary>
        private Dictated Type(string aText)
        {
            Document doc = ReportingSystem?.Document;
            // With no report or a read-only one nothing is typed, and null tells callers to log
            // the text without a position.
            if (doc == null || doc.ReadOnly) return null;
            Bookmark sel = doc.Selection;
            // The position is captured before Replace changes the selection.
            Dictated typed = new Dictated { Story = sel.Story, Start = sel.Start, Text = aText };
            doc.Replace(sel.Story, sel.Start, sel.End, aText);
            // The selected text is overwritten and the cursor collapses after the typed text, e.g.
            // Start 10 with " clear" leaves it at 16.
            doc.Select(typed.Story, typed.Start + aText.Length, typed.Start + aText.Length);
            return typed;
        }

        public bool InsertAutoTextFile(string aDocFile)
        {
            // Types only the main story of the autotext document, spaced like dictation. It is not
            // logged, so ScratchThat cannot take it back. Returns false when the file is missing
            // or the report is not writable.
            return File.Exists(aDocFile) && Type(Spaced(Document.Open(aDocFile).GetText(Story.Main))) != null;
        }

        /// <summary>Takes back the last dictation, from the report too while it is still where it was typed.</summary>
        public void ScratchThat()
        {
            Recognition r = Current;
            if (r.Dictated.Count == 0) return;
            Dictated last = r.Dictated[r.Dictated.Count - 1];
            // The entry leaves the log even if the report text cannot be removed.
            r.Dictated.Remove(last);
            r.Scratched.Add(last);
            Document doc = ReportingSystem?.Document;
            // Entries never typed, or a missing or read-only report, end here with only the log
            // changed.
            if (last.Start < 0 || doc == null || doc.ReadOnly) return;
            string text = doc.GetText(last.Story);
            // The text is removed only if it still sits unchanged at its recorded start. E.g. "
            // clear" logged at 10 goes only if characters 10 to 15 still read " clear"; edits
            // earlier in the story that shift it leave the report alone.
            if (last.Start + last.Text.Length <= text.Length && text.Substring(last.Start, last.Text.Length) == last.Text)
            {
                doc.Replace(last.Story, last.Start, last.Start + last.Text.Length, "");
                doc.Select(last.Story, last.Start, last.Start);
            }
        }

        public void UndoScratch()
        {
            Recognition r = Current;
            if (r.Scratched.Count == 0) return;
            Dictated last = r.Scratched[r.Scratched.Count - 1];
            r.Scratched.Remove(last);
            Document doc = ReportingSystem?.Document;
            // Retyping needs the old start within the story's current length. Otherwise the entry
            // goes back to the log with no text typed.
            if (last.Start >= 0 && doc != null && last.Start <= doc.GetText(last.Story).Length)
            {
                doc.Select(last.Story, last.Start, last.Start);
                // The stored text already has its leading space, so it is typed unspaced. Type
                // gives a new entry with the current position, or null when read-only, and then
                // the old entry is kept.
                last = Type(last.Text) ?? last;
            }
            // The entry returns to the log either way, so a later ScratchThat can take it again.
            r.Dictated.Add(last);
        }

        public void MoveToField(bool aForward)
        {
            // In WordProxy, forward goes to the first jump point after the cursor and back to the
            // last before it, without wrapping.
            ReportingSystem.MoveToJumpField(aForward);
        }

        public void MoveToEndOfField()
        {
            ReportingSystem.MoveToEndOfField();
        }

        public void MoveToStartOfField()
        {
            ReportingSystem.MoveToStartOfField();
        }

        /// <summary>The dictation from here on is an addendum; the result marks where it starts.</summary>
        public void MarkDocumentAsAddendum()
        {
            // The marker has Start -1, so ScratchThat removes it only from the log. It is written
            // to the .srr like dictation.
            Current.Dictated.Add(new Dictated { Text = "[Addendum]" });
        }

        /// <summary>Ends the recognition on the report: stops recording and saves the report as typed.</summary>
        public void RemoveFormatting()
        {
            // stop writes the result file of mAlias and runs queued commands whatever alias is
            // passed, provided this ends the last recording.
            stop("");
            ReportingSystem?.Save();
        }

        /// <summary>A recovered report takes up its recognition result again.</summary>
        public void PostRecoveryLoading()
        {
            // Lines come back as entries without a position, so a later ScratchThat only shortens
            // the log. The scratch stack is left as it was.
            string srr = SrrFile(mAlias);
            Current.Dictated.Clear();
            if (srr != null && File.Exists(srr))
                Current.Dictated.AddRange(File.ReadAllLines(srr).Select(l => new Dictated { Text = l }));
        }

        /// <summary>A finalized report has no recognition left to correct.</summary>
        public void PostFinalizationLoading()
        {
            // A fresh recognition drops both the log and the scratch stack of mAlias.
            mRecognitions[mAlias] = new Recognition();
        }

        #endregion

        /// <summary>Closes every stream and the recognizers; getInstance then makes a new interface.</summary>
        public void CleanUp()
        {
            // Aliases are copied to a list first so that closing streams cannot disturb the loop.
            foreach (string alias in Streams.Select(s => s.Key).ToList()) close(alias);
            CloseRecognizers();
            mEngine.Listening = false;
            mEngine.Recognized -= OnRecognized;
            AudioDevice.Instance.LevelChanged -= OnLevel;
            // Cleared only when this is the held instance, so an older instance cleaning up does
            // not drop a newer one.
            if (_instance == this) _instance = null;
        }
    }
}
