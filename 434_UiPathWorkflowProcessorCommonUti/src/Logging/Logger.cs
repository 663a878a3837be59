using System;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace UiPath.WorkflowProcessor.Common.Logging
{
    /// <summary>
    /// Writes the workflow processor tools' messages to the console: as one JSON object a line on the
    /// standard output when LogJsonMessages is set (for a caller that reads them), else as text on the
    /// standard error, errors in red when UseColorsForConsoleMessages is set.
    /// </summary>
    public class Logger
    {
        public static bool LogJsonMessages { get; set; }

        public static bool UseColorsForConsoleMessages { get; set; }

        public void WriteError(string message, string logCategory = null) => Write("Error", message, logCategory);

        public void WriteInfo(string message, string logCategory = null) => Write("Info", message, logCategory);

        /// <summary>
        /// The header followed by each error on its own line (with its number when showErrCode is
        /// set); an empty string when there are no errors.
        /// </summary>
        public string FormatErrorList(string header, IList<string> errors, bool showErrCode = true)
        {
            if (errors == null || errors.Count == 0)
            {
                return string.Empty;
            }

            var builder = new StringBuilder(header);
            for (var i = 0; i < errors.Count; i++)
            {
                builder.AppendLine();
                builder.Append(showErrCode ? $"  {i + 1}. {errors[i]}" : $"  {errors[i]}");
            }

            return builder.ToString();
        }

        private static void Write(string level, string message, string logCategory)
        {
            if (LogJsonMessages)
            {
                Console.Out.WriteLine(JsonConvert.SerializeObject(new { Level = level, Category = logCategory, Message = message }));
                return;
            }

            var colored = UseColorsForConsoleMessages && level == "Error";
            if (colored)
            {
                Console.ForegroundColor = ConsoleColor.Red;
            }

            Console.Error.WriteLine(logCategory == null ? message : $"[{logCategory}] {message}");
            if (colored)
            {
                Console.ResetColor();
            }
        }
    }

    /// <summary>The categories that the tools' messages are logged under.</summary>
    public static class Categories
    {
        public const string Initialization = "Initialization";
    }
}
