namespace Velneto.RISr2.Lib
{
    /// <summary>
    /// Timing messages, written to the named log4net logger.
    /// </summary>
    public static class PerformanceLogger
    {
        public static void Log(string aLoggerName, string aMessage)
        {
            LogWriter.LogManager.GetCachedLogger(aLoggerName).Info(aMessage);
        }
    }
}
