using System;
using System.Diagnostics;

namespace UiPath.Core.Activities
{
    /// <summary>
    /// Single shared instance, created when the type is first used.
    /// </summary>
    public class AppLog
    {
        private static AppLog s_instance = new AppLog();
        public static AppLog Instance { get { return s_instance; } }

        /// <summary>
        /// Log error trace message
        /// </summary>
        public void Error(Exception ex)
        {
            // Logs the message, the stack trace and only the first inner exception's message;
            // deeper inner exceptions and their stacks are not written.
            System.Diagnostics.Trace.TraceError(ex.Message);

            // StackTrace is null for an exception that was never thrown.
            if (ex.StackTrace != null)
            {
                System.Diagnostics.Trace.TraceError(ex.StackTrace);
            }
            if (ex.InnerException != null)
            {
                System.Diagnostics.Trace.TraceError(ex.InnerException.Message);
            }
        }

        /// <summary>
        /// Log general trace message
        /// </summary>
        public void Info(string message)
        {
            System.Diagnostics.Trace.TraceInformation(message);
        }

        /// <summary>
        /// Log debug trace message
        /// </summary>
        public void Trace(object obj)
        {
            System.Diagnostics.Trace.WriteLine(obj);
        }

        /// <summary>
        /// Log fatal trace message
        /// </summary>
        public void Fatal(string message)
        {
            // Trace.Fail goes to each listener's Fail; with the default listener and assert UI
            // enabled, this shows a dialog that blocks.
            System.Diagnostics.Trace.Fail(message);
        }

        /// <summary>
        /// Log warning trace message
        /// </summary>
        public void Warn(string message)
        {
            System.Diagnostics.Trace.TraceWarning(message);
        }

        /// <summary>
        /// Log debug trace message
        /// </summary>
        public void Debug(string message)
        {
        }
    }
}
