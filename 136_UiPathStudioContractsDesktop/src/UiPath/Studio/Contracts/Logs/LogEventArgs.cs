using System;

namespace UiPath.Studio.Contracts.Logs
{
    /// <summary>
    /// One line written to the studio's output.
    /// </summary>
    public class LogEventArgs : EventArgs
    {
        public LogEventArgs(DateTime timestamp, string message, UiPath.Models.LogLevel logLevel)
        {
            Timestamp = timestamp;
            Message = message;
            LogLevel = logLevel;
        }

        /// <summary>A message logged now.</summary>
        public LogEventArgs(string message, UiPath.Models.LogLevel logLevel) : this(DateTime.Now, message, logLevel)
        {
        }

        /// <summary>A message logged now, at the information level.</summary>
        public LogEventArgs(string message) : this(message, UiPath.Models.LogLevel.Info)
        {
        }

        public DateTime Timestamp { get; }

        public string Message { get; }

        public UiPath.Models.LogLevel LogLevel { get; }

        /// <summary>The message as it is shown (with its time and level); null until a logger formats it.</summary>
        public string FormattedMessage { get; set; }
    }
}
