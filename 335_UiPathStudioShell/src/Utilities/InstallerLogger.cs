/*
 * Implements Splat's ILogger by passing messages at or above Level to System.Diagnostics.Trace,
 * with one Trace method chosen for each level.
 */
using System;
using System.Diagnostics;
using Splat;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Shell.Utilities
{
    class InstallerLogger : ILogger
    {
        /// <summary>
        /// Threshold for Write: messages whose level compares below it are dropped.
        /// </summary>
        public LogLevel Level { get; set; }

        public void Write(string message, LogLevel logLevel)
        {
            // Compares enum values, so the filter follows LogLevel's numeric order, from Debug up
            // to Fatal.
            if (logLevel < Level)
                return;

            switch (logLevel)
            {
                case LogLevel.Debug:
                    Trace.WriteLine(message);
                    break;
                case LogLevel.Info:
                    Trace.TraceInformation(message);
                    break;
                case LogLevel.Warn:
                    Trace.TraceWarning(message);
                    break;
                case LogLevel.Error:
                    Trace.TraceError(message);
                    break;
                case LogLevel.Fatal:
                    // Trace.Fail reports a failure to the trace listeners instead of writing a
                    // plain line; with the default listener it can show an assertion dialog.
                    Trace.Fail(message);
                    break;
            }
        }

        // The logging library's other forms of Write: the type is not written; an exception follows the message.
        public void Write(Exception exception, string message, LogLevel logLevel) => Write(message + " " + exception, logLevel);

        public void Write(string message, Type type, LogLevel logLevel) => Write(message, logLevel);

        public void Write(Exception exception, string message, Type type, LogLevel logLevel) => Write(exception, message, logLevel);
    }
}
