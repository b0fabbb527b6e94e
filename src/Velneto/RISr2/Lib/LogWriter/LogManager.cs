/*
 * Caches log4net loggers by name, resolved against this assembly's repository.
 */
using System.Collections.Concurrent;
using log4net;

namespace Velneto.RISr2.Lib.LogWriter
{
    /// <summary>
    /// The client's log4net loggers, kept by name.
    /// </summary>
    public static class LogManager
    {
        private static readonly ConcurrentDictionary<string, ILog> mLoggers = new ConcurrentDictionary<string, ILog>();

        public static ILog GetCachedLogger(string aName)
        {
            // Repeat calls for a name return the same stored logger.
            return mLoggers.GetOrAdd(aName, name => log4net.LogManager.GetLogger(typeof(LogManager).Assembly, name));
        }
    }
}
