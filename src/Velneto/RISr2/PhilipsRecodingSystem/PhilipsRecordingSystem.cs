/*
 * Subclass of the recording base class, kept as a single lazily created instance.
 */
using System;
using Velneto.RISr2.DictationControl;

namespace Velneto.RISr2.PhilipsRecodingSystem
{
    /// <summary>The dictation system of the dictation microphone's maker: one per program.</summary>
    public class PhilipsRecordingSystem : IRecordingSystem
    {
        private static PhilipsRecordingSystem _instance;

        public event EventHandler AudioWizardCompleteEvent;

        public static PhilipsRecordingSystem getInstance()
        {
            return _instance ?? (_instance = new PhilipsRecordingSystem());
        }

        private PhilipsRecordingSystem()
        {
        }

        /// <summary>
        /// Reached only when the device's wizard run reports success, and it turns that into this
        /// instance's AudioWizardCompleteEvent.
        /// </summary>
        protected override void AudioWizardDone()
        {
            AudioWizardCompleteEvent?.Invoke(this, EventArgs.Empty);
        }
    }
}
