using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UiPath.Robot.Core
{
    /// <summary>
    /// Filter and map the DiagnosticListeners for the HttpClientHandler listener. Only allow
    /// the listener specified by name to be passed. If it is that listener, subscribe here to
    /// its value.
    /// </summary>
    public sealed class HttpDiagnosticListener : Observer<DiagnosticListener>
    {
        private readonly DiagnosticSourceWriteObserver _writeObserver;
        private readonly Func<string,object,object,bool> _writeObserverEnabled;
        
        /// <summary>
        /// Creates a new HttpDiagnosticListener.
        /// </summary>
        /// <param name="writeObserverEnabled">A delegate returning whether or not the WriteObserver
        ///     should be notified of the given event.</param>
        /// <param name="writeCallback">The callback to call when an event is written.</param>
        public HttpDiagnosticListener(
            Func<string, bool> writeObserverEnabled,
            Action<KeyValuePair<string, object>> writeCallback = null)
        {
            // The three-argument overload of Subscribe takes a predicate over name and two context
            // objects; only the event name is passed on, so the filter cannot see the context
            // arguments.
            _writeObserverEnabled = (string name, object arg1, object arg2) =>
                writeObserverEnabled(name);
            // A null callback is allowed; matching events are then received and discarded.
            _writeObserver = new DiagnosticSourceWriteObserver(writeCallback);
        }

        public override void OnNext(DiagnosticListener value)
        {
            // Every listener in the process is offered here; only the one with this exact,
            // case-sensitive name is subscribed to, and all others are ignored.
            if (value.Name == "HttpHandlerDiagnosticListener")
                value.Subscribe(_writeObserver, _writeObserverEnabled);
        }

        private class DiagnosticSourceWriteObserver:Observer<KeyValuePair<string,object>>
        {
            private readonly Action<KeyValuePair<string, object>> _writeCallback;
            public DiagnosticSourceWriteObserver(Action<KeyValuePair<string, object>> writeCallback)
            {
                _writeCallback = writeCallback;
            }

            /// <summary>
            /// Runs on whatever thread wrote the event, so the callback should return quickly.
            /// </summary>
            public override void OnNext(KeyValuePair<string, object> value) 
                => _writeCallback?.Invoke(value);
        }
    }
}
