using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace UiPath.ChildSession.Client.Helpers
{
    /// <summary>
    /// Traces each distinct message once, for failures that repeat on every preview frame.
    /// </summary>
    internal class LogOnce
    {
        private readonly HashSet<string> _logged = new HashSet<string>();

        public void TraceWarning(string message)
        {
            if (First(message))
                Trace.TraceWarning(message);
        }

        public void TraceException(Exception exception)
        {
            if (First(exception.GetType().FullName + exception.Message))
                Trace.TraceError(exception.ToString());
        }

        private bool First(string key)
        {
            lock (_logged)
                return _logged.Add(key);
        }
    }
}
