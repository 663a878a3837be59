/*
 * Bundles an exception filter's inputs: the logger, the exception, whether the request was
 * aborted, the action's exception-handling attributes and request context for logging; each is set
 * once in the constructor.
 */
using System;
using System.Collections.Generic;
using UiPath.Orchestrator.Core.Logging;
using System.Linq;
using Castle.Core.Logging;
using UiPath.Orchestrator.Application.Attributes;
using UiPath.Orchestrator.Core.Web;

namespace UiPath.Orchestrator.Application.Filters
{
    public class ExceptionFilterParams
    {
        public ExceptionFilterParams(
            ILogger logger,
            Exception exception,
            bool isAborted,
            ICollection<ExceptionHandlingAttribute> actionAttributes,
            RequestContextData logContextData)
        {
            Logger = logger;
            Exception = exception;
            IsAborted = isAborted;
            // A null collection becomes an empty list; a non-null one is copied with ToList, so
            // later changes to the caller's collection are not seen here.
            ActionAttributes = actionAttributes == null
                ? new List<ExceptionHandlingAttribute>() 
                : actionAttributes.ToList();
            LogContextData = logContextData;
        }

        public ILogger Logger { get; private set; }
        public Exception Exception { get; private set; }
        public bool IsAborted { get; private set; }
        public ICollection<ExceptionHandlingAttribute> ActionAttributes { get; private set; }
        public RequestContextData LogContextData { get; private set; }
    }
}
