using System;
using System.Diagnostics;
using System.IO;

namespace UiPath.Studio.App.Logging
{
    /// <summary>
    /// Sends a studio process's traces to its log file, &lt;name&gt;.log in the logs folder under the local application data folder.
    /// </summary>
    public static class StudioLogManager
    {
        public static void Initialize(string applicationName)
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UiPath", "Logs");
            Directory.CreateDirectory(folder);
            Trace.Listeners.Add(new TextWriterTraceListener(Path.Combine(folder, applicationName + ".log"), applicationName));
            Trace.AutoFlush = true;
        }
    }

    public static class LogManager
    {
        /// <summary>Writes out what the log listeners still hold.</summary>
        public static void Flush() => Trace.Flush();
    }

    /// <summary>
    /// Writes a message for the output panel where no output logger is at hand: to the process's
    /// log (the traces), at its level.
    /// </summary>
    public static class OutputLogger
    {
        public static void WriteMessage(UiPath.Studio.Contracts.Logs.LogEventArgs e)
        {
            var line = $"{e.Timestamp:O} {e.Message}";
            switch (e.LogLevel)
            {
                case UiPath.Models.LogLevel.Error:
                case UiPath.Models.LogLevel.Fatal:
                case UiPath.Models.LogLevel.FatalError:
                    Trace.TraceError(line);
                    break;
                case UiPath.Models.LogLevel.Warning:
                    Trace.TraceWarning(line);
                    break;
                default:
                    Trace.TraceInformation(line);
                    break;
            }
        }
    }
}
