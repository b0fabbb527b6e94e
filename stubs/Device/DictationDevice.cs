// Stand-in for the dictation microphone with its buttons, or a foot pedal (a USB device, not here).
// Its driver reports each button going down and up. A test or the example makes it deliver a press
// with DictationDevice.Instance.Press(button) and Release(button), or Click(button) for both.
using System;

namespace Devices
{
    public enum DeviceKind
    {
        SpeechMike,
        Simulated
    }

    public enum DeviceButton
    {
        Record,
        Play,
        Stop,
        FastForward,
        Rewind,
        Toggle,
        LeftPedal,
        RightPedal,
        TopPedal
    }

    public class DictationDevice
    {
        public static readonly DictationDevice Instance = new DictationDevice();

        public DeviceKind Kind = DeviceKind.SpeechMike;

        /// <summary>Whether the device is plugged in.</summary>
        public bool Connected = true;

        /// <summary>A button went down (true) or up (false).</summary>
        public event Action<DeviceButton, bool> Button;

        /// <summary>Opens the device; returns its id, or 0 when none is plugged in.</summary>
        public int Open()
        {
            return Connected ? 1 : 0;
        }

        public void Press(DeviceButton aButton)
        {
            if (Connected) Button?.Invoke(aButton, true);
        }

        public void Release(DeviceButton aButton)
        {
            if (Connected) Button?.Invoke(aButton, false);
        }

        public void Click(DeviceButton aButton)
        {
            Press(aButton);
            Release(aButton);
        }
    }
}
