// Stand-in for the host program's logger: it writes time-stamped lines through
// System.Diagnostics.Trace instead of the host's log files.
using System;
using System.Diagnostics;

namespace Ixtelin.Synapse3.Logging
{
    public static class RzLogger
    {
        public static void WriteLogs(string message)
        {
            Write("INFO", message);
        }

        public static void WriteLine(string message)
        {
            Write("DEBUG", message);
        }

        public static void Error(string message)
        {
            Write("ERROR", message);
        }

        private static void Write(string level, string message)
        {
            Trace.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " " + message);
        }
    }
}
