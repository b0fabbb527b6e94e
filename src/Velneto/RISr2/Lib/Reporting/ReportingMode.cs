namespace Velneto.RISr2.Lib.Reporting
{
    /// <summary>
    /// How reports are dictated: not at all (IDLE), by recording with MCI or the Philips device,
    /// with Philips speech recognition, or with Dragon.
    /// </summary>
    public enum ReportingMode
    {
        IDLE,
        MCI,
        PHILIPS,
        PHILIPS_SPEECH,
        DRAGON
    }
}
