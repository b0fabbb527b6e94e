// Stand-in for the sound card and its wave driver (no audio hardware here). Each open recording is
// silent 8 kHz 8-bit mono audio kept as a length in milliseconds; its position moves with the clock
// while it plays, winds or records, and it is saved as a WAV file. A test or the example makes the
// microphone deliver an input level with AudioDevice.Instance.SetLevel(level).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace Devices
{
    public enum AudioState
    {
        Stopped,
        Playing,
        Recording,
        Winding
    }

    public class AudioDevice
    {
        public static readonly AudioDevice Instance = new AudioDevice();

        /// <summary>Whether a sound device is installed.</summary>
        public bool Present = true;

        /// <summary>Feedback beeps played so far.</summary>
        public int Beeps;

        /// <summary>Audio set-up wizard runs so far.</summary>
        public int WizardRuns;

        /// <summary>The microphone input level (0..100).</summary>
        public event Action<int> LevelChanged;

        public void SetLevel(int aLevel)
        {
            LevelChanged?.Invoke(aLevel);
        }

        public void Beep()
        {
            Beeps++;
        }

        public bool RunWizard()
        {
            if (Present) WizardRuns++;
            return Present;
        }

        public AudioStream Open(string aFile)
        {
            if (!Present) throw new IOException("No sound device is installed.");
            return new AudioStream(aFile);
        }
    }

    public class AudioStream
    {
        private const int BytesPerMs = 8;
        private readonly Stopwatch mClock = new Stopwatch();
        private AudioState mState;
        private int mLength, mPosition, mFrom;
        private double mRate = 1;

        public readonly string File;

        public AudioStream(string aFile)
        {
            File = aFile;
            if (System.IO.File.Exists(aFile))
                mLength = (int)Math.Max(0, (new FileInfo(aFile).Length - 44) / BytesPerMs);
        }

        public AudioState State { get { Update(); return mState; } }
        public int Position { get { Update(); return mPosition; } }
        public int Length { get { Update(); return mLength; } }

        /// <summary>Moves the position by the time passed; playing and winding stop at either end.</summary>
        private void Update()
        {
            if (mState == AudioState.Stopped) return;
            int pos = Math.Max(0, (int)(mFrom + mClock.Elapsed.TotalMilliseconds * mRate));
            if (mState == AudioState.Recording)
            {
                mPosition = pos;
                mLength = Math.Max(mLength, pos);
            }
            else
            {
                mPosition = Math.Min(pos, mLength);
                if (mRate > 0 ? mPosition == mLength : mPosition == 0) Halt();
            }
        }

        private void Halt()
        {
            mState = AudioState.Stopped;
            mClock.Reset();
        }

        private void Start(AudioState aState, double aRate)
        {
            Stop();
            mFrom = mPosition;
            mRate = aRate;
            mState = aState;
            mClock.Restart();
        }

        public void Play(double aRate) { Start(AudioState.Playing, aRate); }

        /// <summary>Records over the audio from the position on.</summary>
        public void Record() { Start(AudioState.Recording, 1); }

        /// <summary>Winds forward (rate above 0) or back (below 0).</summary>
        public void Wind(double aRate) { Start(AudioState.Winding, aRate); }

        /// <summary>Stops; a recording is saved.</summary>
        public void Stop()
        {
            Update();
            bool recorded = mState == AudioState.Recording;
            Halt();
            if (recorded) Save();
        }

        public void Seek(int aPosition)
        {
            Stop();
            mPosition = Math.Max(0, Math.Min(aPosition, mLength));
        }

        /// <summary>Cuts aLength milliseconds from aPosition on.</summary>
        public void Delete(int aPosition, int aLength)
        {
            Stop();
            int from = Math.Max(0, Math.Min(aPosition, mLength));
            mLength -= Math.Min(aLength, mLength - from);
            mPosition = Math.Min(mPosition, mLength);
            Save();
        }

        public void Save()
        {
            int n = mLength * BytesPerMs;
            using (BinaryWriter w = new BinaryWriter(System.IO.File.Create(File)))
            {
                w.Write(0x46464952); w.Write(36 + n); w.Write(0x45564157); w.Write(0x20746D66); w.Write(16);
                w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(8000); w.Write((short)1); w.Write((short)8);
                w.Write(0x61746164); w.Write(n);
                w.Write(Enumerable.Repeat((byte)128, n).ToArray());
            }
        }
    }
}
