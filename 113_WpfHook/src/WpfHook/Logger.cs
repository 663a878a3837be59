using System.Diagnostics;

namespace WpfHook
{
    /// <summary>
    /// The hook's log, written to the trace listeners.
    /// </summary>
    static class Logger
    {
        public static void LogError(string message)
        {
            Trace.TraceError(message);
        }

        public static void LogTrace(string message)
        {
            Trace.WriteLine(message, "WpfHook");
        }

        /// <summary>
        /// The log of one function's run: its trace lines carry its name; with traceEntryAndExit its
        /// start and End are logged too.
        /// </summary>
        public class Context
        {
            readonly string _functionName;
            readonly bool _traceEntryAndExit;

            public Context(string functionName, bool traceEntryAndExit)
            {
                _functionName = functionName;
                _traceEntryAndExit = traceEntryAndExit;
                if (traceEntryAndExit)
                    LogTrace(functionName + ": enter");
            }

            public void Trace(string message)
            {
                LogTrace(_functionName + ": " + message);
            }

            public void End()
            {
                if (_traceEntryAndExit)
                    LogTrace(_functionName + ": exit");
            }
        }
    }
}
