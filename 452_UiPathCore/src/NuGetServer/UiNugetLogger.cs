/*
 * Adapts NuGet server logging onto a Castle logger.
 */
using NuGet.Server.Core.Logging;

namespace UiPath.Core.NuGetServer
{
    public class UiNugetLogger : ILogger
    {
        private readonly Castle.Core.Logging.ILogger _logger;

        public UiNugetLogger(Castle.Core.Logging.ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// Verbose becomes debug, and Info, Warning and Error map to their matching levels. The
        /// message is treated as a format string filled from args. Any other level is dropped
        /// without logging.
        /// </summary>
        public void Log(LogLevel level, string message, params object[] args)
        {
            switch (level)
            {
                case LogLevel.Verbose:
                    _logger.DebugFormat(message, args);
                    break;
                case LogLevel.Info:
                    _logger.InfoFormat(message,args);
                    break;
                case LogLevel.Warning:
                    _logger.WarnFormat(message, args);
                    break;
                case LogLevel.Error:
                    _logger.ErrorFormat(message,args);
                    break;
                default:
                    break;
            }
        }
    }
}
