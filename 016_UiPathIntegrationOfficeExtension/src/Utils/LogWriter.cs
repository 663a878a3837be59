/*
 * Plain-text log writer. The constructor creates or empties a file whose name is built from the
 * folder, the current date and the log name. Each Trace call reopens that file in append mode and
 * adds one line, stamped with the short date and a 12-hour time with AM/PM.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace UiPath.Integration.OfficeExtensions.Utils
{
    [ExcludeFromCodeCoverage]
    internal class LogWriter : ILogWriter
    {
        private readonly string _logPath;

        public LogWriter(string logFolder, string logName)
        {
            // The date is fixed at construction, so a run that crosses midnight keeps writing to
            // the same file.
            var logDate = DateTime.Now.ToString("yyyy-MM-dd");
            _logPath = logFolder + logDate + logName;

            File.WriteAllText(_logPath, string.Empty);
        }

        public void Trace(string text)
        {
            using (var writer = new StreamWriter(_logPath, true))
            {
                var shortDate = DateTime.Now.ToShortDateString();
                writer.WriteLine("[" + shortDate + " " + DateTime.Now.ToString("hh:mm:ss tt") + "] " + text);
            }
        }
    }
}
