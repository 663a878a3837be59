using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace UiPath.Form.ActivityLibrary.Contracts
{
    /// <summary>
    /// The form processes' diagnostic log: each side names itself once (Init), writes lines as it
    /// goes, and exports them to the trace listeners at the points it chooses.
    /// </summary>
    public static class ConLog
    {
        private static readonly object _lock = new object();
        private static readonly List<string> _lines = new List<string>();
        private static string _name = string.Empty;

        public static void Init(string name)
        {
            lock (_lock)
            {
                _name = name ?? string.Empty;
            }
        }

        public static void Write(string message)
        {
            lock (_lock)
            {
                _lines.Add(string.Format(CultureInfo.InvariantCulture, "{0:HH:mm:ss.fff} [{1}] {2}", DateTime.Now, _name, message));
            }
        }

        /// <summary>
        /// Hands the lines written since the last export to the trace listeners and forgets them.
        /// </summary>
        public static void ExportLogs()
        {
            string[] lines;
            lock (_lock)
            {
                lines = _lines.ToArray();
                _lines.Clear();
            }

            foreach (var line in lines)
            {
                Trace.WriteLine(line);
            }
        }
    }
}
