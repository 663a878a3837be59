// Stand-in for the logging abstraction's NLog integration (not served here): a Castle logger that
// hands each entry to an NLog logger of the same name.
using System;
using Castle.Core.Logging;

namespace Castle.Services.Logging.NLogIntegration
{
    public class NLogLogger : LevelFilteredLogger
    {
        private readonly NLog.Logger _logger;

        public NLogLogger(string name) : base(name, LoggerLevel.Debug)
        {
            _logger = NLog.LogManager.GetLogger(name);
        }

        public override ILogger CreateChildLogger(string loggerName) => new NLogLogger(Name + "." + loggerName);

        protected override void Log(LoggerLevel loggerLevel, string loggerName, string message, Exception exception)
        {
            var level = loggerLevel == LoggerLevel.Fatal ? NLog.LogLevel.Fatal
                : loggerLevel == LoggerLevel.Error ? NLog.LogLevel.Error
                : loggerLevel == LoggerLevel.Warn ? NLog.LogLevel.Warn
                : loggerLevel == LoggerLevel.Info ? NLog.LogLevel.Info
                : loggerLevel == LoggerLevel.Debug ? NLog.LogLevel.Debug
                : NLog.LogLevel.Trace;
            _logger.Log(typeof(NLogLogger), new NLog.LogEventInfo(level, _logger.Name, message) { Exception = exception });
        }
    }
}
