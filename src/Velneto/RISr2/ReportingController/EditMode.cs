/*
 * Enumerates two edit modes: AutoText and StandardReport.
 */
namespace Velneto.RISr2.ReportingController
{
    public enum EditMode
    {
        AutoText,
        StandardReport
    }
}
