using Devices;

namespace Velneto.RISr2.Peripherals
{
    public enum AudioControlDeviceType
    {
        SpeechMike,
        Simulated
    }

    /// <summary>The audio device the speech engine uses for its buttons.</summary>
    public class AudioDeviceObject
    {
        private readonly DictationDevice mDevice;

        internal AudioDeviceObject(DictationDevice aDevice)
        {
            mDevice = aDevice;
        }

        public AudioControlDeviceType AudioControlDeviceType
        {
            get { return (AudioControlDeviceType)mDevice.Kind; }
        }
    }

    /// <summary>The device as the speech engine's audio device reports it.</summary>
    public class SpeechMagicPeripheralControl : PeripheralControl
    {
        /// <summary>Null while no device is open and plugged in, or no sound device is installed.</summary>
        public AudioDeviceObject AudioDeviceObject
        {
            get { return deviceID != 0 && Device.Connected && AudioDevice.Instance.Present ? new AudioDeviceObject(Device) : null; }
        }
    }
}
