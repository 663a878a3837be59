using System;
using System.Diagnostics;

namespace UiPath.WebAppDotNetHook
{
    /// <summary>
    /// The hook's log: lines go to the trace listeners of the host process.
    /// </summary>
    static class WebAppLogger
    {
        public static void Info(string msg) => Write("Info", msg);
        public static void Warning(string msg) => Write("Warning", msg);
        public static void Error(string msg) => Write("Error", msg);

        static void Write(string level, string msg)
        {
            Trace.WriteLine($"[WebAppDotNetHook] {level}: {msg}");
        }
    }

    /// <summary>
    /// Logs how long the block it wraps took.
    /// </summary>
    sealed class PerfCounter : IDisposable
    {
        readonly string _name;
        readonly Stopwatch _watch = Stopwatch.StartNew();

        public PerfCounter(string name)
        {
            _name = name;
        }

        public void Dispose()
        {
            _watch.Stop();
            WebAppLogger.Info($"{_name} took {_watch.ElapsedMilliseconds} ms");
        }
    }
}
