using Velneto.RISr2.DictationControl;

namespace Velneto.RISr2.mciRecodingSystem
{
    /// <summary>Plays and records wave files through the sound device's media control interface.</summary>
    public class mciRecordingSystem : IRecordingSystem
    {
    }
}
