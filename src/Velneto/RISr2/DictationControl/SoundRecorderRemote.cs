namespace Velneto.RISr2.DictationControl
{
    /// <summary>The remote of the reporting helper: its buttons work the active document's recorder.</summary>
    public class SoundRecorderRemote : SoundRecorderUI
    {
        /// <summary>The recorder control of the active document, or null.</summary>
        public SoundRecorderUI DictationControl { get; set; }

        public override SoundRecorder Recorder
        {
            get { return DictationControl?.Recorder; }
        }
    }
}
