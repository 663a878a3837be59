using System;
using System.Diagnostics;
using Newtonsoft.Json;

namespace UiPath.Orchestrator.Core.Logging
{
    /// <summary>
    /// Debug traces of the server: a scope that, when it ends, writes its tag and the state that the
    /// callback reads then (as JSON) to the trace listeners. A failing callback loses only the trace.
    /// </summary>
    public static class UiPathDebugTrace
    {
        public static IDisposable ScopedTraceDebug(string tag, Func<object> getInfo) => new TraceScope(tag, getInfo);

        private sealed class TraceScope : IDisposable
        {
            private readonly string _tag;
            private readonly Func<object> _getInfo;
            private bool _disposed;

            public TraceScope(string tag, Func<object> getInfo)
            {
                _tag = tag;
                _getInfo = getInfo;
            }

            public void Dispose()
            {
                if (_disposed)
                {
                    return;
                }

                _disposed = true;
                try
                {
                    Trace.WriteLine($"{_tag}: {JsonConvert.SerializeObject(_getInfo?.Invoke())}");
                }
                catch (Exception)
                {
                    // Tracing never breaks the traced work.
                }
            }
        }
    }
}
