/*
 * Web API exception handler that acts only on exceptions caught at the top level, and only marks
 * them. It stores its logger list in the exception's Data under LoggedByKey unless that key is
 * already there. ExceptionLogger.ShouldLog reads the same key to track which loggers have logged
 * the exception. Both async methods finish synchronously with a completed task.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.ExceptionHandling;

namespace UiPath.MobileAutomation.Runtime.WebDriverProxy.Logging
{
    internal class ExceptionHandler : IExceptionHandler
    {
        /// <summary>
        /// Static and settable, so every handler and logger shares one key; changing it after
        /// exceptions have been marked splits the record across two keys.
        /// </summary>
        public static string LoggedByKey { get; set; } = "LoggedBy";

        private readonly List<ExceptionLogger> _loggers;

        public ExceptionHandler(List<ExceptionLogger> loggers)
        {
            _loggers = loggers;
        }

        public virtual Task HandleAsync(
            ExceptionHandlerContext context,
            CancellationToken cancellationToken)
        {
            if (ShouldHandle(context))
            {
                return HandleAsyncCore(context, cancellationToken);
            }
            else
            {
                return Task.FromResult(0);
            }
        }

        public virtual Task HandleAsyncCore(
            ExceptionHandlerContext context,
            CancellationToken cancellationToken)
        {
            HandleCore(context);
            return Task.FromResult(0);
        }

        public virtual void HandleCore(ExceptionHandlerContext context)
        {
            var exception = context.ExceptionContext.Exception;
            var data = exception.Data;

            if (!data.Contains(LoggedByKey))
            {
                data.Add(LoggedByKey, _loggers);
            }
        }

        public virtual bool ShouldHandle(
            ExceptionHandlerContext context)
        {
            return context.ExceptionContext.CatchBlock.IsTopLevel;
        }
    }
}
