/*
 * Adapts NuGet's logging to a Microsoft.Extensions.Logging logger: Log routes each message by
 * level to a warning, error or information entry, and LogAsync reuses that path synchronously.
 * Warnings and errors include the NuGet code through FormatWithCode; other levels log only the
 * message text.
 */
using Microsoft.Extensions.Logging;
using NuGet.Common;
using System.Threading.Tasks;
using ILogger = Microsoft.Extensions.Logging.ILogger;
using LogLevel = NuGet.Common.LogLevel;

namespace UiPath.NuGet
{
    public sealed class ExtensionsLogger : LoggerBase
    {
        public ILogger Logger { get; }

        public ExtensionsLogger(ILogger logger)
        {
            Logger = logger;
        }

        public override void Log(ILogMessage message)
        {
            switch (message.Level)
            {
                case LogLevel.Warning:
                    LogWarning(message);
                    break;
                case LogLevel.Error:
                    LogError(message);
                    break;
                // Every other level, including Debug and Verbose, is logged as information.
                default:
                    LogInformation(message);
                    break;
            }
        }

        public override Task LogAsync(ILogMessage message)
        {
            Log(message);

            // Logging has already finished, so an already-completed task is returned.
            return Task.CompletedTask;
        }

        public void LogWarning(ILogMessage message)
        {
            Logger.LogWarning(message.FormatWithCode());
        }

        public void LogError(ILogMessage message)
        {
            Logger.LogError(message.FormatWithCode());
        }

        public void LogInformation(ILogMessage message)
        {
            Logger.LogInformation(message.Message);
        }
    }
}
