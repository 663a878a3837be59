/*
 * Thin NLog wrappers. Each names its logger after a type's full name and builds the event by hand
 * with a local time stamp. The generic methods take the type as T; Error(Type, ...) serves static
 * classes, which cannot be type arguments. Error text joins the caller's message, the exception
 * message and its stack trace.
 */
using System;
using NLog;

namespace UiPath.BrowserInvocation.Shared.Utilities
{
    public static class Log
    {
        public static void Error<T>(Exception e, string message = "")
        {
            Logger logger = LogManager.GetLogger(typeof(T).FullName);
            logger.Error(new LogEventInfo
            {
                Message = message + " - " + "Message:" + e.Message + " - " + "StackTrace: " + e.StackTrace,
                TimeStamp = DateTime.Now,
                Exception = e,
                Level = LogLevel.Error,
                LoggerName = typeof(T).FullName
            });
        }

        public static void Error<T>(string message)
        {
            Logger logger = LogManager.GetLogger(typeof(T).FullName);
            logger.Error(new LogEventInfo
            {
                Message = message ?? "",
                TimeStamp = DateTime.Now,
                Level = LogLevel.Error,
                LoggerName = typeof(T).FullName
            });
        }

        public static void Error(Type T, Exception e = null, string message = "")
        {
            Logger logger = LogManager.GetLogger((T.FullName));
            logger.Error(new LogEventInfo
            {
                Message = message + " - " + "Message:" + e?.Message + " - " + "StackTrace: " + e?.StackTrace,
                TimeStamp = DateTime.Now,
                Exception = e,
                Level = LogLevel.Error,
                LoggerName = T.FullName
            });
        }

        public static void Information<T>(string message)
        {
            Logger log = LogManager.GetLogger(typeof(T).FullName);
            log.Info(new LogEventInfo
            {
                Message = message,
                TimeStamp = DateTime.Now,
                Level = LogLevel.Info,
                LoggerName = typeof(T).FullName
            });
        }

        public static void Trace<T>(string message)
        {
            Logger log = LogManager.GetLogger(typeof(T).FullName);
            log.Trace(new LogEventInfo
            {
                Message = message,
                TimeStamp = DateTime.Now,
                Level = LogLevel.Trace,
                LoggerName = typeof(T).FullName
            });
        }
    }
}
