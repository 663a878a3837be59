using System;
using System.Diagnostics;
using System.IO;

namespace UiPath.Studio.App.Logging
{
    /// <summary>
    /// Sends a studio process's traces to its log file, &lt;local application data&gt;/UiPath/Logs/&lt;name&gt;.log.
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
}
