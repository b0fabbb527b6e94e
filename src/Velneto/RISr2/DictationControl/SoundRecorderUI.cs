/*
 * Builds a transport strip of five buttons docked left, with a position bar filling the rest.
 * Every action goes through Recorder, so SoundRecorderRemote can retarget the same strip by
 * overriding that property. Clicks, holds and bar drags act on the recorder, and a 200 ms timer
 * pulls the recorder's position back into the bar.
 */
using System;
using System.Windows.Forms;

namespace Velneto.RISr2.DictationControl
{
    /// <summary>The buttons and position bar of a sound recorder.</summary>
    public class SoundRecorderUI : UserControl
    {
        private readonly TrackBar mTrack = new TrackBar { Dock = DockStyle.Fill, AutoSize = false, TickStyle = TickStyle.None };
        private readonly Timer mTimer = new Timer { Interval = 200 };
        private readonly SoundRecorder mRecorder;

        /// <summary>
        /// Binds the strip to one recorder. The protected constructor leaves mRecorder null for
        /// subclasses that supply Recorder themselves.
        /// </summary>
        internal SoundRecorderUI(SoundRecorder aRecorder) : this()
        {
            mRecorder = aRecorder;
        }

        protected SoundRecorderUI()
        {
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Left, AutoSize = true, WrapContents = false };
            buttons.Controls.AddRange(new Control[]
            {
                Button("<<", r => r.wind(false), true), Button(">", r => r.play()), Button("■", r => r.stop()),
                Button("●", r => r.record()), Button(">>", r => r.wind(true), true)
            });
            Controls.Add(mTrack);
            Controls.Add(buttons);
            // Bar values are milliseconds, because RefreshPosition sets Maximum to the stream
            // length, so dragging seeks directly.
            mTrack.Scroll += (s, e) => Do(r => r.position = mTrack.Value);
            mTimer.Tick += (s, e) => RefreshPosition();
            // The timer polls only while the control is visible.
            VisibleChanged += (s, e) => mTimer.Enabled = Visible;
        }

        /// <summary>The recorder the buttons work.</summary>
        public virtual SoundRecorder Recorder
        {
            get { return mRecorder; }
        }

        /// <summary>A button that works the recorder on click, or while held down.</summary>
        private Button Button(string aText, Action<SoundRecorder> aAction, bool aHold = false)
        {
            Button b = new Button { Text = aText, Width = 30 };
            if (aHold)
            {
                // Wind buttons act while held: MouseDown starts winding and MouseUp stops the
                // stream.
                b.MouseDown += (s, e) => Do(aAction);
                b.MouseUp += (s, e) => Do(r => r.stop());
            }
            else b.Click += (s, e) => Do(aAction);
            return b;
        }

        private void Do(Action<SoundRecorder> aAction)
        {
            // With no recorder, for example a remote with no active document, the action is
            // silently ignored.
            if (Recorder != null) aAction(Recorder);
        }

        private void RefreshPosition()
        {
            // Maximum is kept at least 1, so an empty or missing stream still gives a valid range
            // (length 0 gives Maximum 1 and Value 0). Value is clamped, because a TrackBar rejects
            // a value above Maximum.
            mTrack.Maximum = Math.Max(1, Recorder?.streamLength ?? 0);
            mTrack.Value = Math.Min(Recorder?.position ?? 0, mTrack.Maximum);
        }

        public void EnableTrckBar()
        {
            mTrack.Enabled = true;
        }

        public void DisableTrckBar()
        {
            mTrack.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is disposed with the control.
            if (disposing) mTimer.Dispose();
            base.Dispose(disposing);
        }
    }
}
