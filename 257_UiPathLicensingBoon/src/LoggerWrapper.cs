using System;
using System.Diagnostics;
using UiPath.Licensing.Library.Core;

namespace UiPath.Licensing.Boon
{
    /// <summary>
    /// Writes the licensing library's messages to the trace listeners, each with its level in front.
    /// </summary>
    public class LoggerWrapper : ILicenseLibraryLogger
    {
        public virtual void Debug(string message)
        {
            Trace.WriteLine("Debug: " + message);
        }

        public virtual void Info(string message)
        {
            Trace.TraceInformation("Info: " + message);
        }

        public virtual void Warn(string message)
        {
            Trace.TraceWarning("Warn: " + message);
        }

        public virtual void Error(string message)
        {
            Trace.TraceError("Error: " + message);
        }

        public virtual void Error(string message, Exception ex)
        {
            Trace.TraceError("Error: " + message + " " + ex);
        }
    }
}
