using System;
using Abp.Timing;
using Castle.Core.Logging;
using NLog;
using UiPath.Orchestrator.Core.Web;

namespace UiPath.Orchestrator.Core.Logging
{
    /// <summary>
    /// A logger that writes each entry through another orchestrator logger together with the
    /// given request context: the context's properties, the message, its level and the time.
    /// </summary>
    public class UiPathLogger : LevelFilteredLogger, IUiPathLogger
    {
        private readonly IUiPathLogger _logger;
        private readonly RequestContextData _contextData;

        public UiPathLogger(IUiPathLogger logger, RequestContextData contextData)
            : base(LoggerLevel.Debug)
        {
            _logger = logger;
            _contextData = contextData;
        }

        public void WriteLog(RequestContextData contextData) => _logger.WriteLog(contextData);

        public override Castle.Core.Logging.ILogger CreateChildLogger(string loggerName) =>
            new UiPathLogger((IUiPathLogger)_logger.CreateChildLogger(loggerName), _contextData);

        protected override void Log(LoggerLevel loggerLevel, string loggerName, string message, Exception exception)
        {
            _contextData.Message = message;
            _contextData.LogLevel = ToLogLevel(loggerLevel);
            _contextData.TimeStamp = Clock.Now;
            if (exception != null)
            {
                _contextData["exception"] = exception.ToString();
            }

            _logger.WriteLog(_contextData);
        }

        private static LogLevel ToLogLevel(LoggerLevel level) => level switch
        {
            LoggerLevel.Fatal => LogLevel.Fatal,
            LoggerLevel.Error => LogLevel.Error,
            LoggerLevel.Warn => LogLevel.Warn,
            LoggerLevel.Info => LogLevel.Info,
            LoggerLevel.Debug => LogLevel.Debug,
            _ => LogLevel.Trace,
        };
    }
}
