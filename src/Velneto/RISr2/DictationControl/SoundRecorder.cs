using System;
using Devices;

namespace Velneto.RISr2.DictationControl
{
    /// <summary>
    /// The dictation of one document (or none): it plays, records and winds its alias's audio on its
    /// recording system, under the recording rules it is given.
    /// </summary>
    public class SoundRecorder
    {
        public IRecordingSystem recordingSystem;
        public string alias = "";
        public string filename = "";

        public bool allowRecording = true;
        public bool allowOverwritting = true;
        public bool allowAppending = true;

        /// <summary>Milliseconds that playback steps back each time it starts.</summary>
        public int AutoBackspaceIntreval;

        private SoundRecorderUI mUI;

        public SoundRecorder(IRecordingSystem aRecordingSystem)
        {
            recordingSystem = aRecordingSystem;
        }

        public bool acousticFeedback
        {
            get { return recordingSystem != null && recordingSystem.AcousticFeedback; }
            set { if (recordingSystem != null) recordingSystem.AcousticFeedback = value; }
        }

        public SoundRecorderUI SoundRecorderUI
        {
            get { return mUI ?? (mUI = new SoundRecorderUI(this)); }
        }

        private AudioStream Stream
        {
            get { return recordingSystem?.Stream(alias); }
        }

        /// <summary>The position in milliseconds; setting it seeks.</summary>
        public int position
        {
            get { return Stream?.Position ?? 0; }
            set { Stream?.Seek(value); }
        }

        public int streamLength
        {
            get { return Stream?.Length ?? 0; }
        }

        public bool isStopped
        {
            get { return Stream == null || Stream.State == AudioState.Stopped; }
        }

        public bool isRecording
        {
            get { return Stream != null && Stream.State == AudioState.Recording; }
        }

        /// <summary>Opens the dictation file of a document under its alias.</summary>
        public void open(string aFile, string aAlias)
        {
            filename = aFile;
            alias = aAlias;
            recordingSystem.openNew(aFile, aAlias);
        }

        /// <summary>Makes this the recorder the device works.</summary>
        public void activate()
        {
            recordingSystem?.DictationActivated(this);
        }

        public void deactivate()
        {
            stop();
        }

        public void play()
        {
            if (Stream == null) return;
            position -= AutoBackspaceIntreval;
            recordingSystem.play(alias);
        }

        /// <summary>
        /// Records from the position, or appends at the end when overwriting is not allowed; false
        /// when the rules allow neither.
        /// </summary>
        public bool record()
        {
            if (Stream == null || !allowRecording) return false;
            if (position < streamLength && !allowOverwritting) position = streamLength;
            if (position == streamLength && streamLength > 0 && !allowAppending) return false;
            return recordingSystem.record(alias);
        }

        public void stop()
        {
            if (Stream != null) recordingSystem.stop(alias);
        }

        public void wind(bool aForward)
        {
            recordingSystem?.wind(alias, aForward);
        }
    }
}
