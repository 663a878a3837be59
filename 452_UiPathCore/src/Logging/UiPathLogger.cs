/*
 * Writes log events through NLog, sending each one to a logger whose name is composed per call
 * from a log context. The name is the context's source id, then its tenantId and Component
 * properties when present and non-null, then this logger's name. Each public level method either
 * receives an ILogContextData or uses the one fixed at construction, falling back to
 * LogContext.FromExecutionContext(). Every level method ends in a private Log overload, which
 * composes the name, fetches that NLog logger, builds a LogEventInfo carrying all context
 * properties and writes it. WriteLog does the same for entries that arrive with a textual level
 * and an optional timestamp.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System;
using Castle.Core.Logging;
using Castle.Services.Logging.NLogIntegration;
using NLog;
using System.Text;
using System.Linq;

namespace UiPath.Core.Logging
{
    public class UiPathLogger : IUiPathLogger
    {
        #region Filter format that defines the single source log configuration key
        /// <summary>
        /// Init splits this into the property names looked up in each context, in this order:
        /// tenantId first, then Component.
        /// </summary>
        private static string _logFilterFormat = "tenantId.Component";
        #endregion

        #region Private fields
        /// <summary>
        /// Forms the last segment of every composed logger name and the prefix of child logger
        /// names.
        /// </summary>
        private readonly string _loggerName;
        /// <summary>
        /// Named after the plain logger name and used only for the Is...Enabled checks and
        /// ToString. Events go to the per-context loggers instead, so those checks reflect the
        /// configuration of the plain name, not of the names events are written under.
        /// </summary>
        private NLog.Logger _genericLogger;
        /// <summary>
        /// Assigned once and never modified. Loggers built from this one through the second
        /// constructor hold the same array.
        /// </summary>
        private string[] _filters;
        /// <summary>
        /// Set only by the second constructor; while it is null, each call reads the ambient
        /// context instead.
        /// </summary>
        private ILogContextData _loggingContext;
        #endregion
        #region Logger Constructors
        public UiPathLogger(string name, UiPathLogFactory factory, ILogContextData loggingContext = null)
        {
            _loggerName = name;
            _genericLogger = LogManager.GetLogger(name);
            Factory = factory;

            // Init must run before any logging, since composing a logger name iterates _filters.
            Init();
        }

        /// <summary>
        /// Wraps an existing logger with a fixed context and keeps its name. A UiPathLogger source
        /// lends its filters and NLog logger; any other implementation only gets fresh filters.
        /// Factory is not set on this path.
        /// </summary>
        public UiPathLogger(IUiPathLogger logger, ILogContextData loggingContext)
        {
            _loggerName = logger.Name;

            var sourceLogger = logger as UiPathLogger;

            _loggingContext = loggingContext;

            if (sourceLogger != null)
            {
                // The array and the NLog logger are shared by reference with the source, not
                // copied.
                _filters = sourceLogger._filters;
                _genericLogger = sourceLogger._genericLogger;
            }
            else
            {
                Init();
            }
        }
        #endregion

        #region Init

        private void Init()
        {
            _filters = _logFilterFormat.Split('.').ToArray();
        }

        private ILogContextData GetImplicitLoggingContext()
        {
            // The fixed context wins. Otherwise the context is read from the current execution
            // context at the moment of each call, not at construction.
            return _loggingContext ?? LogContext.FromExecutionContext();
        }
        #endregion
        #region Properties

        /// <summary>
        /// Reads the plain-named NLog logger, so a rule that enables Debug only for a composed name
        /// such as "Robot.tenantId:5.Worker" is not reflected here.
        /// </summary>
        public bool IsDebugEnabled => _genericLogger.IsDebugEnabled;

        public bool IsTraceEnabled => _genericLogger.IsTraceEnabled;

        public string Name => _loggerName;

        public IEnumerable<string> Filters => _filters;

        public bool IsErrorEnabled => _genericLogger.IsErrorEnabled;

        public bool IsFatalEnabled => _genericLogger.IsFatalEnabled;

        public bool IsInfoEnabled => _genericLogger.IsInfoEnabled;

        public bool IsWarnEnabled => _genericLogger.IsWarnEnabled;

        /// <summary>
        /// Assigned only by the first constructor.
        /// </summary>
        protected internal UiPathLogFactory Factory { get; set; }

        /// <summary>
        /// Called with the composed name on every write, rather than reusing _genericLogger.
        /// </summary>
        private NLog.Logger GetLogger(string loggerName)
        {
            return LogManager.GetLogger(loggerName);
        }
        #endregion

        #region Methods

        /// <summary>
        /// Reports the plain NLog logger, not any per-context one.
        /// </summary>
        public override string ToString()
        {
            return _genericLogger.ToString();
        }

        private string GetLoggerNameDefault(ILogContextData logContextData)
        {
            // Uses the instance filters, which come either from _logFilterFormat or from the
            // source logger.
            return GetLoggerName(logContextData, _filters);
        }

        /// <summary>
        /// Example: a SourceId of "Robot" with tenantId=5 and Component=null gives
        /// "Robot.tenantId:5.Worker" for a logger named Worker. A null SourceId is replaced by
        /// LogContext.NeutralSourceId, and absent or null properties add nothing.
        /// </summary>
        private string GetLoggerName(ILogContextData logcontextData, IEnumerable<string> filterCriteria)
        {
            // Each segment ends with a dot, so the logger's own name can be appended directly
            // after the loop.
            var loggerNameBuilder = new StringBuilder((logcontextData.SourceId ?? LogContext.NeutralSourceId) + ".");

            var tenantContext = logcontextData;

            foreach (var filterKey in filterCriteria)
            {
                object value;

                if (tenantContext.Properties.TryGetValue(filterKey, out value) && value != null)
                {
                    loggerNameBuilder.Append($"{filterKey}:{value}.");
                }
            }

            loggerNameBuilder.Append(_loggerName);
            return loggerNameBuilder.ToString();
        }

        public virtual Castle.Core.Logging.ILogger CreateChildLogger(string name)
        {
            // The child is named parent.child and is created through Factory.
            return Factory.Create(_loggerName + "." + name);
        }

        public void Trace(string message)
        {
            // Message-only overloads always build and hand over the event. Whether it is kept is
            // decided by NLog's rules for the composed name.
            Log(GetImplicitLoggingContext(), LogLevel.Trace, message);
        }

        public void Trace(Func<string> messageFactory)
        {
            // The factory runs only when Trace is enabled for the plain name, so a costly message
            // is not built otherwise. Every Func overload uses the same guard for its own level.
            if (!IsTraceEnabled) return;
            Log(GetImplicitLoggingContext(), LogLevel.Trace, messageFactory());
        }

        public void Trace(string message, Exception exception)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Trace, message, exception);
        }

        public void TraceFormat(string format, params object[] args)
        {
            // The format and args travel unformatted, as the event's message and Parameters, and
            // NLog formats them when the event is rendered.
            Log(GetImplicitLoggingContext(), LogLevel.Trace, format, args);
        }

        public void TraceFormat(Exception exception, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Trace, exception, format, args);
        }

        public void TraceFormat(IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Trace, formatProvider, format, args);
        }

        public void TraceFormat(Exception exception, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Trace, exception, formatProvider, format, args);
        }

        public void Debug(string message)
        {
            Log(GetImplicitLoggingContext(),LogLevel.Debug, message);
        }

        public void Debug(Func<string> messageFactory)
        {
            if (!IsDebugEnabled) return;
            Log(GetImplicitLoggingContext(), LogLevel.Debug, messageFactory());
        }

        public void Debug(string message, Exception exception)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Debug, message, exception);
        }

        public void DebugFormat(string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Debug, format, args);
        }

        public void DebugFormat(Exception exception, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Debug, exception, format, args);
        }

        public void DebugFormat(IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Debug, formatProvider, format, args);
        }

        public void DebugFormat(Exception exception, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Debug, exception, formatProvider, format, args);
        }

        public void Error(string message)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Error, message);
        }

        public void Error(Func<string> messageFactory)
        {
            if (!IsErrorEnabled)
            {
                return;
            }

            Log(GetImplicitLoggingContext(), LogLevel.Error, messageFactory());
        }

        public void Error(string message, Exception exception)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Error, message, exception);
        }

        public void ErrorFormat(string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Error, format, args);
        }

        public void ErrorFormat(Exception exception, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Error, exception, format, args);
        }

        public void ErrorFormat(IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Error, formatProvider, format, args);
        }

        public void ErrorFormat(Exception exception, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Error, exception, formatProvider, format, args);
        }

        public void Fatal(string message)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Fatal, message);
        }

        public void Fatal(Func<string> messageFactory)
        {
            if (!IsFatalEnabled)
            {
                return;
            }

            Log(GetImplicitLoggingContext(), LogLevel.Fatal, messageFactory());
        }

        public void Fatal(string message, Exception exception)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Fatal, message, exception);
        }

        public void FatalFormat(string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Fatal, format, args);
        }

        public void FatalFormat(Exception exception, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Fatal, exception, format, args);
        }

        public void FatalFormat(IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Fatal, formatProvider, format, args);
        }

        public void FatalFormat(Exception exception, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Fatal, exception, formatProvider, format, args);
        }

        public void Info(string message)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Info, message);
        }

        public void Info(Func<string> messageFactory)
        {
            if (!IsInfoEnabled)
            {
                return;
            }

            Log(GetImplicitLoggingContext(), LogLevel.Info, messageFactory());
        }

        public void Info(string message, Exception exception)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Info, message, exception);
        }

        public void InfoFormat(string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Info, format, args);
        }

        public void InfoFormat(Exception exception, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Info, exception, format, args);
        }

        public void InfoFormat(IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Info, formatProvider, format, args);
        }

        public void InfoFormat(Exception exception, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Info, exception, formatProvider, format, args);
        }

        public void Warn(string message)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Warn, message);
        }

        public void Warn(Func<string> messageFactory)
        {
            if (!IsWarnEnabled)
            {
                return;
            }

            Log(GetImplicitLoggingContext(), LogLevel.Warn, messageFactory());
        }

        public void Warn(string message, Exception exception)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Warn, message, exception);
        }

        public void WarnFormat(string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Warn, format, args);
        }

        public void WarnFormat(Exception exception, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Warn, exception, format, args);
        }

        public void WarnFormat(IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Warn, formatProvider, format, args);
        }

        public void WarnFormat(Exception exception, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(GetImplicitLoggingContext(), LogLevel.Warn, exception, formatProvider, format, args);
        }

        /// <summary>
        /// From here on the context is passed in explicitly and overrides both the fixed and the
        /// ambient one. Trace has no such variants.
        /// </summary>
        public void Debug(ILogContextData logContextData, string message)
        {
            Log(logContextData, LogLevel.Debug, message);
        }

        public void Debug(ILogContextData logContextData, Func<string> messageFactory)
        {
            if (!IsDebugEnabled) return;
            Log(logContextData, LogLevel.Debug, messageFactory());
        }

        public void Debug(ILogContextData logContextData, string message, Exception exception)
        {
            Log(logContextData, LogLevel.Debug, message, exception);
        }

        public void DebugFormat(ILogContextData logContextData, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Debug, format, args);
        }

        public void DebugFormat(ILogContextData logContextData, Exception exception, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Debug, exception, format, args);
        }

        public void DebugFormat(ILogContextData logContextData, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Debug, formatProvider, format, args);
        }

        public void DebugFormat(ILogContextData logContextData, Exception exception, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Debug, exception, formatProvider, format, args);
        }

        public void Error(ILogContextData logContextData, string message)
        {
            Log(logContextData, LogLevel.Error, message);
        }

        public void Error(ILogContextData logContextData, Func<string> messageFactory)
        {
            if (!IsErrorEnabled)
            {
                return;
            }

            Log(logContextData, LogLevel.Error, messageFactory());
        }

        public void Error(ILogContextData logContextData, string message, Exception exception)
        {
            Log(logContextData, LogLevel.Error, message, exception);
        }

        public void ErrorFormat(ILogContextData logContextData, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Error, format, args);
        }

        public void ErrorFormat(ILogContextData logContextData, Exception exception, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Error, exception, format, args);
        }

        public void ErrorFormat(ILogContextData logContextData, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Error, formatProvider, format, args);
        }

        public void ErrorFormat(ILogContextData logContextData, Exception exception, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Error, exception, formatProvider, format, args);
        }

        public void Fatal(ILogContextData logContextData, string message)
        {
            Log(logContextData, LogLevel.Fatal, message);
        }

        public void Fatal(ILogContextData logContextData, Func<string> messageFactory)
        {
            if (!IsFatalEnabled)
            {
                return;
            }

            Log(logContextData, LogLevel.Fatal, messageFactory());
        }

        public void Fatal(ILogContextData logContextData, string message, Exception exception)
        {
            Log(logContextData, LogLevel.Fatal, message, exception);
        }

        public void FatalFormat(ILogContextData logContextData, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Fatal, format, args);
        }

        public void FatalFormat(ILogContextData logContextData, Exception exception, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Fatal, exception, format, args);
        }

        public void FatalFormat(ILogContextData logContextData, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Fatal, formatProvider, format, args);
        }

        public void FatalFormat(ILogContextData logContextData, Exception exception, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Fatal, exception, formatProvider, format, args);
        }

        public void Info(ILogContextData logContextData, string message)
        {
            Log(logContextData, LogLevel.Info, message);
        }

        public void Info(ILogContextData logContextData, Func<string> messageFactory)
        {
            if (!IsInfoEnabled)
            {
                return;
            }

            Log(logContextData, LogLevel.Info, messageFactory());
        }

        public void Info(ILogContextData logContextData, string message, Exception exception)
        {
            Log(logContextData, LogLevel.Info, message, exception);
        }

        public void InfoFormat(ILogContextData logContextData, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Info, format, args);
        }

        public void InfoFormat(ILogContextData logContextData, Exception exception, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Info, exception, format, args);
        }

        public void InfoFormat(ILogContextData logContextData, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Info, formatProvider, format, args);
        }

        public void InfoFormat(ILogContextData logContextData, Exception exception, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Info, exception, formatProvider, format, args);
        }

        public void Warn(ILogContextData logContextData, string message)
        {
            Log(logContextData, LogLevel.Warn, message);
        }

        public void Warn(ILogContextData logContextData, Func<string> messageFactory)
        {
            if (!IsWarnEnabled)
            {
                return;
            }

            Log(logContextData, LogLevel.Warn, messageFactory());
        }

        public void Warn(ILogContextData logContextData, string message, Exception exception)
        {
            Log(logContextData, LogLevel.Warn, message, exception);
        }

        public void WarnFormat(ILogContextData logContextData, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Warn, format, args);
        }

        public void WarnFormat(ILogContextData logContextData, Exception exception, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Warn, exception, format, args);
        }

        public void WarnFormat(ILogContextData logContextData, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Warn, formatProvider, format, args);
        }

        public void WarnFormat(ILogContextData logContextData, Exception exception, IFormatProvider formatProvider, string format, params object[] args)
        {
            Log(logContextData, LogLevel.Warn, exception, formatProvider, format, args);
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Builds the event for the level methods. Args become Parameters (null for plain
        /// messages), and each context property is copied onto the event so layouts and targets can
        /// read it.
        /// </summary>
        private LogEventInfo GetLogEventInfo(ILogContextData logContextData, LogLevel level, string name, string format, Exception exception = null, object[] args = null, IFormatProvider formatProvider = null)
        {
            var logData = logContextData;

            // The composed name is also stored as the event's logger name, so targets see the same
            // name the event was routed by.
            var info = new LogEventInfo(level, name, format)
            {
                Parameters = args,
                Exception = exception
            };

            if (formatProvider != null)
            {
                // Left unset when no provider is given, so NLog's default applies.
                info.FormatProvider = formatProvider;
            }

            if (logData.Properties != null)
            {
                foreach (var property in logData.Properties)
                {
                    info.Properties.Add(property.Key, property.Value);
                }
            }

            return info;
        }

        /// <summary>
        /// Builds the event for WriteLog, where the level arrives as text and the time may come
        /// from the caller.
        /// </summary>
        private LogEventInfo GetLogEventInfo(ILogContextData logContextData, string level, string name, string message, DateTime? date)
        {
            var logData = logContextData;

            var info = new LogEventInfo(TranslateLogLevel(level), name, message);
            // Stores the numeric level as a property so layouts or targets can use it; in NLog,
            // Info has ordinal 2 and Error has 4.
            info.Properties["levelOrdinal"] = info.Level.Ordinal;

            if (date.HasValue)
            {
                // The event time is normalized to UTC, while the timeStamp property keeps the
                // caller's value. For example, 10:00 local at UTC+2 gives a TimeStamp of 08:00 UTC
                // and a timeStamp of 10:00. ToUniversalTime treats Unspecified-kind values as
                // local. Without a date, the event keeps the time NLog gave it at creation.
                info.TimeStamp = date.Value.ToUniversalTime();
                info.Properties["timeStamp"] = date.Value;
            }

            if (logData.Properties != null)
            {
                foreach (var property in logData.Properties)
                {
                    info.Properties.Add(property.Key, property.Value);
                }
            }

            return info;
        }

        /// <summary>
        /// A null level means Info. Otherwise System.Diagnostics TraceEventType names are tried
        /// first and NLog level names second.
        /// </summary>
        private static LogLevel TranslateLogLevel(string level)
        {
            if (level == null)
            {
                return LogLevel.Info;
            }

            TraceEventType eventType;

            // This Enum.TryParse overload is case-sensitive, so "warning" is not parsed here. It
            // also accepts numbers: "2" is TraceEventType.Error and gives Error, while an
            // undefined number such as "3" still parses and ends in Debug.
            if (Enum.TryParse(level, out eventType))
            {
                switch (eventType)
                {
                    // "Warning" gives Warn, "Critical" gives Fatal and "Verbose" gives Trace.
                    // Other TraceEventType values, such as "Start" or "Stop", fall to Debug.
                    case TraceEventType.Information:
                        return LogLevel.Info;
                    case TraceEventType.Warning:
                        return LogLevel.Warn;
                    case TraceEventType.Error:
                        return LogLevel.Error;
                    case TraceEventType.Critical:
                        return LogLevel.Fatal;
                    case TraceEventType.Verbose:
                        return LogLevel.Trace;
                    default:
                        return LogLevel.Debug;
                }
            }

            // Text that is not a TraceEventType name, such as "Warn" or "Info", is resolved by
            // NLog's own level names.
            return LogLevel.FromString(level);
        }

        /// <summary>
        /// Shared write path: compose the name from the context and filters, get the NLog logger of
        /// that name, build the event with that name, and write it. typeof(NLogLogger) is passed as
        /// the wrapper type NLog uses when locating the call site.
        /// </summary>
        private void Log(ILogContextData logContextData, LogLevel logLevel, string message)
        {
            var loggerName = GetLoggerNameDefault(logContextData);

            // A logger is fetched by name on every call rather than kept in a field, because the
            // name depends on that call's context.
            var logger = GetLogger(loggerName);
            var eventInfo = GetLogEventInfo(logContextData, logLevel, loggerName, message);
            logger.Log(typeof(NLogLogger), eventInfo);
        }

        /// <summary>
        /// Same steps as the message path, with the format string and args kept together for later
        /// formatting and no exception attached.
        /// </summary>
        private void Log(ILogContextData logContextData, LogLevel logLevel, string format, object[] args)
        {
            var loggerName = GetLoggerNameDefault(logContextData);

            var logger = GetLogger(loggerName);
            var eventInfo = GetLogEventInfo(logContextData, logLevel, loggerName, format, null, args);
            logger.Log(typeof(NLogLogger), eventInfo);
        }

        /// <summary>
        /// Attaches the exception; no args are passed.
        /// </summary>
        private void Log(ILogContextData logContextData, LogLevel logLevel, string message, Exception exception)
        {
            var loggerName = GetLoggerNameDefault(logContextData);

            var logger = GetLogger(loggerName);
            var eventInfo = GetLogEventInfo(logContextData, logLevel, loggerName, message, exception);
            logger.Log(typeof(NLogLogger), eventInfo);
        }

        /// <summary>
        /// Carries the exception and args together. The provider variants below add FormatProvider
        /// and otherwise follow the same steps.
        /// </summary>
        private void Log(ILogContextData logContextData, LogLevel logLevel, Exception exception, string format, object[] args)
        {
            var loggerName = GetLoggerNameDefault(logContextData);

            var logger = GetLogger(loggerName);
            var eventInfo = GetLogEventInfo(logContextData, logLevel, loggerName, format, exception, args);
            logger.Log(typeof(NLogLogger), eventInfo);
        }

        private void Log(ILogContextData logContextData, LogLevel logLevel, IFormatProvider formatProvider, string format, object[] args)
        {
            var loggerName = GetLoggerNameDefault(logContextData);

            var logger = GetLogger(loggerName);
            var eventInfo = GetLogEventInfo(logContextData, logLevel, loggerName, format, null, args, formatProvider);
            logger.Log(typeof(NLogLogger), eventInfo);
        }

        private void Log(ILogContextData logContextData, LogLevel logLevel, Exception exception, IFormatProvider formatProvider, string format, object[] args)
        {
            var loggerName = GetLoggerNameDefault(logContextData);

            var logger = GetLogger(loggerName);
            var eventInfo = GetLogEventInfo(logContextData, logLevel, loggerName, format, exception, args, formatProvider);
            logger.Log(typeof (NLogLogger), eventInfo);
        }
        #endregion

        #region IUiPathLogger
        /// <summary>
        /// Writes an entry whose level is given as text and whose time may come from the caller. It
        /// has no enabled check of its own, and it goes through the same context-based name
        /// composition as the level methods.
        /// </summary>
        public void WriteLog(ILogContextData logContextData, string level, string message, DateTime? date)
        {
            var loggerName = GetLoggerNameDefault(logContextData);

            var logger = GetLogger(loggerName);
            var eventInfo = GetLogEventInfo(logContextData, level, loggerName, message, date);
            logger.Log(typeof(NLogLogger), eventInfo);
        }
        #endregion
    }
}
