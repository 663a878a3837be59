/*
 * NLog wrapper target that rewrites each log event before passing it to the wrapped target.
 * Application-defined exceptions and cancellations are flattened: the message, type, inner
 * exception and stack trace become event properties, and the exception itself is removed. Other
 * exceptions keep their exception object but gain properties copied from their Data dictionaries,
 * up to five inner levels deep. SQL Server errors also gain their error number, state and class.
 */
using System.Collections;
using System.Diagnostics;
using Microsoft.Data.SqlClient;
using NLog.Common;
using NLog.Targets;
using NLog.Targets.Wrappers;
using UiPath.TestManagementHub.Common.Exceptions;
using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.WebAPI.NLog
{
    [Target("ExceptionTranslatorWrapper", IsWrapper = true)]
    public class ExceptionTranslatorTarget : WrapperTargetBase
    {
        protected override void Write(AsyncLogEventInfo logEvent)
        {
            var exception = logEvent.LogEvent.Exception;

            if (IsIgnoredException(exception))
            {
                // Replacing the message and clearing Exception below means these events are logged
                // as plain messages with properties rather than with exception rendering.
                logEvent.LogEvent.Message = exception.Message;
                logEvent.LogEvent.Properties.Add("exception_type", exception.GetType());
                logEvent.LogEvent.Properties.Add("inner_exception", exception.InnerException);
                logEvent.LogEvent.Properties.Add("stack_trace", new StackTrace(exception));

                AddPropertiesFromExceptionData(logEvent.LogEvent.Properties, exception);
                LogInnerExceptionData(logEvent.LogEvent.Properties, exception);

                logEvent.LogEvent.Exception = null;
            }
            else
            {
                LogExceptionData(logEvent);
                LogDetailsIfSqlException(logEvent.LogEvent.Properties, exception);
            }

            // Events are forwarded even when no exception is attached; when there is no wrapped
            // target they go nowhere.
            WrappedTarget?.WriteAsyncLogEvent(logEvent);
        }

        protected override void WriteAsyncThreadSafe(AsyncLogEventInfo logEvent)
        {
            // Sends the thread-safe entry point through the same translation.
            Write(logEvent);
        }

        // Do not translate custom exceptions and requests cancelled by the user (these are accepted application behaviours)
        private static bool IsIgnoredException(Exception ex) =>
            ex is CustomException or OperationCanceledException;

        /// <summary>
        /// Copies Data from the first five nested inner exceptions: level 1 handles
        /// exception.InnerException, level 5 handles the fifth, and level 6 stops; a null inner
        /// exception also ends the walk.
        /// </summary>
        private static void LogInnerExceptionData(IDictionary<object, object> properties, Exception exception, int level = 1)
        {
            if (level > 5 || exception == null)
            {
                return;
            }

            var innerEx = exception.InnerException;

            AddPropertiesFromExceptionData(properties, innerEx);
            LogInnerExceptionData(properties, innerEx, level+1);
        }

        private static void LogExceptionData(AsyncLogEventInfo logEvent)
        {
            var exception = logEvent.LogEvent.Exception;

            // Events without an exception pass through unchanged.
            if (exception is not null)
            {
                AddPropertiesFromExceptionData(logEvent.LogEvent.Properties, exception);
                LogInnerExceptionData(logEvent.LogEvent.Properties, exception);
            }
        }

        private static void AddPropertiesFromExceptionData(IDictionary<object, object> properties, Exception exception)
        {
            if (exception != null && exception.Data.Count > 0)
            {
                //add only Dictionary key/value, no need to duplicate
                var data = exception.Data;
        
                foreach (var key in data.Keys)
                {
                    try
                    {
                        // Assignment overwrites, so when an outer and an inner exception share a
                        // key, the deeper value wins because it is written later.
                        properties[key] = data[key];
                    }
                    catch
                    {
                        // We don't want to throw here..
                    }
                }
            }
        }

        private static void LogDetailsIfSqlException(System.Collections.Generic.IDictionary<object, object> properties, Exception exception)
        {
            if (exception is SqlException sqlException)
            {
                properties["sql_exception_Number"] = sqlException.Number;
                properties["sql_exception_State"] = sqlException.State;
                properties["sql_exception_Class"] = sqlException.Class;
            }
        }
    }
}
