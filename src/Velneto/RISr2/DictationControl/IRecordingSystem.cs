using System;
using System.Collections.Generic;
using System.Xml.Linq;
using Devices;

namespace Velneto.RISr2.DictationControl
{
    /// <summary>
    /// The base of the recording systems (an abstract class despite its name): it records and plays
    /// one audio stream per alias on the audio device and holds the playback settings.
    /// </summary>
    public abstract class IRecordingSystem
    {
        public delegate void SetVolumeEventHandler(int aVolume, int aVORLevel);
        public delegate void Int16EventHandler(short aValue);

        public static event SetVolumeEventHandler OnSetVolume;
        public static event Int16EventHandler OnToneChange;
        public static event Int16EventHandler OnPlaybackSpeedChange;
        public static event Int16EventHandler OnWindingSpeedChange;
        public static event EventHandler ActivateDictationComplete;

        /// <summary>The host's recorder settings as XML, e.g. &lt;Recorder VORLevel="10" WindingSpeed="10"/&gt;.</summary>
        public static string Settings;

        private readonly Dictionary<string, AudioStream> mStreams = new Dictionary<string, AudioStream>();
        private int mTone = 50;
        private int mPlaybackSpeed = 50;

        public bool SingleProcessorAffinity;
        public bool AcousticFeedback;

        static IRecordingSystem()
        {
            AudioDevice.Instance.LevelChanged += aLevel => OnSetVolume?.Invoke(aLevel, Setting("VORLevel", 0));
        }

        private static int Setting(string aName, int aDefault)
        {
            return string.IsNullOrEmpty(Settings) ? aDefault : ((int?)XElement.Parse(Settings).Attribute(aName) ?? aDefault);
        }

        /// <summary>0..100, 50 is the recorded pitch.</summary>
        public int Tone
        {
            get { return mTone; }
            set
            {
                mTone = value;
                OnToneChange?.Invoke((short)value);
            }
        }

        /// <summary>0..100, 50 is normal speed (half speed at 0, one and a half at 100).</summary>
        public int PlaybackSpeed
        {
            get { return mPlaybackSpeed; }
            set
            {
                mPlaybackSpeed = value;
                foreach (AudioStream s in mStreams.Values)
                    if (s.State == AudioState.Playing) s.Play(Rate);
                OnPlaybackSpeedChange?.Invoke((short)value);
            }
        }

        private double Rate
        {
            get { return 0.5 + mPlaybackSpeed / 100.0; }
        }

        /// <summary>The level below which the microphone counts as silent.</summary>
        public int VORLevel
        {
            get { return Setting("VORLevel", 0); }
        }

        internal AudioStream Stream(string aAlias)
        {
            AudioStream s;
            return aAlias != null && mStreams.TryGetValue(aAlias, out s) ? s : null;
        }

        /// <summary>The open streams, by alias.</summary>
        protected IEnumerable<KeyValuePair<string, AudioStream>> Streams
        {
            get { return mStreams; }
        }

        public virtual void openNew(string aFile, string aAlias)
        {
            close(aAlias);
            mStreams[aAlias] = AudioDevice.Instance.Open(aFile);
        }

        public virtual void close(string aAlias)
        {
            stop(aAlias);
            mStreams.Remove(aAlias);
        }

        /// <summary>Stops the stream of the alias; an empty alias stops them all.</summary>
        public virtual void stop(string aAlias)
        {
            foreach (KeyValuePair<string, AudioStream> s in mStreams)
                if (aAlias == "" || s.Key == aAlias) s.Value.Stop();
        }

        public virtual void play(string aAlias)
        {
            Stream(aAlias)?.Play(Rate);
        }

        public virtual bool record(string aAlias)
        {
            AudioStream s = Stream(aAlias);
            if (s == null) return false;
            if (AcousticFeedback) AudioDevice.Instance.Beep();
            s.Record();
            return true;
        }

        public void wind(string aAlias, bool aForward)
        {
            AudioStream s = Stream(aAlias);
            if (s == null) return;
            int speed = aForward ? Setting("WindingSpeed", 10) : -Setting("WindingSpeed", 10);
            s.Wind(speed);
            OnWindingSpeedChange?.Invoke((short)speed);
        }

        /// <summary>Cuts aLength milliseconds of the alias's audio from aPosition on.</summary>
        public void delete(string aAlias, int aPosition, int aLength)
        {
            Stream(aAlias)?.Delete(aPosition, aLength);
        }

        /// <summary>Reports that a sound recorder has become the active one.</summary>
        internal void DictationActivated(SoundRecorder aRecorder)
        {
            ActivateDictationComplete?.Invoke(aRecorder, EventArgs.Empty);
        }

        /// <summary>Runs the audio set-up wizard of the sound device.</summary>
        public void StartAudioWizard()
        {
            if (AudioDevice.Instance.RunWizard()) AudioWizardDone();
        }

        protected virtual void AudioWizardDone()
        {
        }

        /// <summary>Plain dictation needs no training.</summary>
        public virtual void StartInitialTraining()
        {
        }

        /// <summary>Returns {dictation installed, speech installed}.</summary>
        public virtual bool[] DependencyCheck()
        {
            return new[] { AudioDevice.Instance.Present, false };
        }
    }
}
