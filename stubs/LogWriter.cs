// Stand-in for the system's log writer: hands on to log4net, one cached logger per name.
using System.Collections.Concurrent;
using log4net;

namespace Velneto.RISr2.Lib.LogWriter
{
    public static class LogManager
    {
        private static readonly ConcurrentDictionary<string, ILog> loggers = new ConcurrentDictionary<string, ILog>();

        public static ILog GetCachedLogger(string name)
        {
            return loggers.GetOrAdd(name, key => log4net.LogManager.GetLogger(typeof(LogManager).Assembly, key));
        }
    }
}
