using System;
using System.Windows.Forms;
using Devices;
using Velneto.RISr2.DictationControl;

namespace Velneto.RISr2.Peripherals
{
    /// <summary>What a foot pedal does: the device button it stands for, or nothing.</summary>
    public enum PEDAL_FUNCTION
    {
        RECORD,
        PLAY,
        STOP,
        FASTFORWARD,
        REWIND,
        TOGGLE,
        NONE
    }

    /// <summary>The record light: off, on while recording, flashing in record standby.</summary>
    public enum LED_STATE
    {
        OFF,
        ON,
        ON_FLASHING_SHORTLY,
        ON_FLASHING_OFTEN
    }

    /// <summary>
    /// The dictation microphone or foot pedal. While active, its buttons work the sound recorder it
    /// is given (dictInterface) and raise the static events.
    /// </summary>
    public abstract class PeripheralControl : Control
    {
        public static event EventHandler OnFFwd_Pressed, OnFFwd_Released, OnFRwd_Pressed, OnFRwd_Released, OnPlay_Pressed, OnToggle_Pressed;

        public static PEDAL_FUNCTION leftPedalFunction = PEDAL_FUNCTION.REWIND;
        public static PEDAL_FUNCTION rightPedalFunction = PEDAL_FUNCTION.FASTFORWARD;
        public static PEDAL_FUNCTION topPedalFunction = PEDAL_FUNCTION.PLAY;

        public SoundRecorder dictInterface;
        /// <summary>The open device's id; 0 until open finds one.</summary>
        public int deviceID;
        public bool AllowRecording = true;
        /// <summary>Milliseconds within which a second press of a wind button is a double click.</summary>
        public int doubleClickSpeed = 500;
        /// <summary>Recording needs a second press of Record.</summary>
        public bool confirmRecord;
        /// <summary>A double click of fast forward or rewind goes to the end or the start.</summary>
        public bool doubleClickSeeks = true;
        public bool stopOnPlayReleased = true;
        public bool stopOnRecReleased = true;

        private bool mActive;
        private bool mStandby;
        private DeviceButton mLastButton;
        private DateTime mLastPress;

        protected DictationDevice Device
        {
            get { return DictationDevice.Instance; }
        }

        public LED_STATE ledRecordState
        {
            get { return mStandby ? LED_STATE.ON_FLASHING_SHORTLY : dictInterface != null && dictInterface.isRecording ? LED_STATE.ON : LED_STATE.OFF; }
        }

        public void open()
        {
            deviceID = Device.Open();
            if (deviceID != 0) Device.Button += OnButton;
        }

        public void activate()
        {
            mActive = true;
        }

        public void deactivate()
        {
            mActive = false;
            mStandby = false;
        }

        protected override void Dispose(bool disposing)
        {
            Device.Button -= OnButton;
            base.Dispose(disposing);
        }

        private void OnButton(DeviceButton aButton, bool aDown)
        {
            if (!mActive || dictInterface == null) return;
            PEDAL_FUNCTION function = aButton == DeviceButton.LeftPedal ? leftPedalFunction : aButton == DeviceButton.RightPedal ? rightPedalFunction
                : aButton == DeviceButton.TopPedal ? topPedalFunction : (PEDAL_FUNCTION)aButton;
            if (function == PEDAL_FUNCTION.NONE) return;
            aButton = (DeviceButton)function;
            bool doubleClick = aDown && aButton == mLastButton && (DateTime.Now - mLastPress).TotalMilliseconds <= doubleClickSpeed;
            if (aDown)
            {
                mLastButton = aButton;
                mLastPress = DateTime.Now;
            }
            switch (aButton)
            {
                case DeviceButton.Record:
                    if (aDown) Record();
                    else if (stopOnRecReleased && dictInterface.isRecording) dictInterface.stop();
                    break;
                case DeviceButton.Play:
                    if (aDown)
                    {
                        OnPlay_Pressed?.Invoke(this, EventArgs.Empty);
                        mStandby = false;
                        dictInterface.play();
                    }
                    else if (stopOnPlayReleased) dictInterface.stop();
                    break;
                case DeviceButton.Stop:
                    mStandby = false;
                    if (aDown) dictInterface.stop();
                    break;
                case DeviceButton.FastForward:
                case DeviceButton.Rewind:
                    bool forward = aButton == DeviceButton.FastForward;
                    (aDown ? (forward ? OnFFwd_Pressed : OnFRwd_Pressed) : (forward ? OnFFwd_Released : OnFRwd_Released))?.Invoke(this, EventArgs.Empty);
                    if (!aDown) dictInterface.stop();
                    else if (doubleClick && doubleClickSeeks) dictInterface.position = forward ? dictInterface.streamLength : 0;
                    else dictInterface.wind(forward);
                    break;
                case DeviceButton.Toggle:
                    if (aDown) OnToggle_Pressed?.Invoke(this, EventArgs.Empty);
                    break;
            }
        }

        /// <summary>Starts or stops recording; with confirmRecord the first press only puts it in standby.</summary>
        private void Record()
        {
            if (!AllowRecording) return;
            if (confirmRecord && !mStandby && !dictInterface.isRecording)
            {
                mStandby = true;
                return;
            }
            mStandby = false;
            if (dictInterface.isRecording) dictInterface.stop();
            else dictInterface.record();
        }
    }

    /// <summary>The device read through the Windows driver.</summary>
    public class WindowsPeripheralControl : PeripheralControl
    {
    }
}
