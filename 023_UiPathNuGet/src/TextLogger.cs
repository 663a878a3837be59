using System;
using System.Threading.Tasks;
using NuGet.Common;

namespace UiPath.NuGet
{
    /// <summary>
    /// NuGet logger that hands each message's level and text to a callback.
    /// </summary>
    public sealed class TextLogger : LoggerBase
    {
        /// <summary>
        /// Writes warnings and errors to the trace listeners as such, and the rest as plain lines.
        /// </summary>
        public static TextLogger Trace { get; } = new TextLogger((level, message) =>
        {
            switch (level)
            {
                case LogLevel.Error:
                    System.Diagnostics.Trace.TraceError(message);
                    break;
                case LogLevel.Warning:
                    System.Diagnostics.Trace.TraceWarning(message);
                    break;
                default:
                    System.Diagnostics.Trace.WriteLine(message);
                    break;
            }
        });

        private readonly Action<LogLevel, string> _write;

        public TextLogger(Action<LogLevel, string> write)
        {
            _write = write;
        }

        public override void Log(ILogMessage message) => _write(message.Level, message.Message);

        public override Task LogAsync(ILogMessage message)
        {
            Log(message);

            return Task.CompletedTask;
        }
    }
}
