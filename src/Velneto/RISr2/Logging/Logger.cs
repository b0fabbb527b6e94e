namespace Velneto.RISr2.Logging
{
    /// <summary>
    /// The client's event log: each entry is a log id, with an optional text, written to the log4net logger "RIS".
    /// </summary>
    public static class Logger
    {
        public static void Log(decimal aLogId, string aText = null)
        {
            Lib.LogWriter.LogManager.GetCachedLogger("RIS").Info(aText == null ? aLogId.ToString() : aLogId + " " + aText);
        }
    }
}
