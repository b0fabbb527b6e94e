namespace Velneto.RISr2.r2Common.Code
{
    /// <summary>
    /// The panels of the host's status bar.
    /// </summary>
    public enum StatusBarCode
    {
        NO_SPEECH_RECOGNITION = 1
    }
}
