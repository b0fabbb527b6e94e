namespace Velneto.RISr2.r2SmControl
{
    /// <summary>The recognizers of the speech engine.</summary>
    public enum Recognizer
    {
        Command,
        Dictation,
        Both
    }

    /// <summary>Author dictates; correction only listens and corrects.</summary>
    public enum EditModeType
    {
        Author,
        Correction
    }

    /// <summary>What the speech recording system is doing (in the order of the audio device's states).</summary>
    public enum PhilipsState
    {
        Stopped,
        Playing,
        Recording,
        Winding
    }

    /// <summary>Commands that do not come from speech and wait while recording.</summary>
    public enum SpeechMagicNonVocalCommand
    {
        InsertingSection
    }
}
