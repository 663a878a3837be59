/*
 * Base Web API exception logger that logs each exception at most once per logger instance.
 * ShouldLog keeps the instances that have logged an exception in that exception's Data under
 * ExceptionHandler.LoggedByKey, creating an empty list on first use. An instance not yet in the
 * list adds itself, and LogAsync then goes on to LogCore. LogCore does nothing here and is
 * overridden by subclasses.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.ExceptionHandling;

namespace UiPath.MobileAutomation.Runtime.WebDriverProxy.Logging
{
    internal class ExceptionLogger : IExceptionLogger
    {
        public virtual Task LogAsync(
            ExceptionLoggerContext context,
            CancellationToken cancellationToken)
        {
            if (!ShouldLog(context))
            {
                return Task.FromResult(0);
            }

            return LogAsyncCore(context, cancellationToken);
        }

        public virtual Task LogAsyncCore(
            ExceptionLoggerContext context,
            CancellationToken cancellationToken)
        {
            LogCore(context);
            return Task.FromResult(0);
        }

        public virtual void LogCore(ExceptionLoggerContext context)
        {
        }

        public virtual bool ShouldLog(
            ExceptionLoggerContext context)
        {
            var exception = context.ExceptionContext.Exception;
            var data = exception.Data;

            if (!data.Contains(ExceptionHandler.LoggedByKey))
            {
                data.Add(ExceptionHandler.LoggedByKey, new List<object>());
            }

            var loggedBySet = (ICollection<object>)data[ExceptionHandler.LoggedByKey];

            // The list lookup uses Equals, which this class does not override, so two separate
            // instances each log the same exception once.
            if (!loggedBySet.Contains(this))
            {
                loggedBySet.Add(this);
                return true;
            }

            return false;
        }
    }
}
