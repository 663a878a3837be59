using System.Linq;
using System.Net;
using System.Reflection;
using Abp.Dependency;
using Castle.Core.Logging;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.AspNetCore.Mvc.Filters;
using UiPath.Orchestrator.Application.Attributes;
using UiPath.Orchestrator.Application.Filters;
using UiPath.Orchestrator.Application.Helpers;
using UiPath.Orchestrator.Application.Interfaces.Filters;
using UiPath.Orchestrator.Core.Web;
using UiPath.Orchestrator.Web.Common.Controllers;
using UiPath.Orchestrator.Web.Common.Extensions;

namespace UiPath.Orchestrator.Filters
{
    /// <summary>
    /// Answers an API call that failed with what the application's exception filter makes of the
    /// exception and the action's exception handling attributes: its status, with the error (or, for
    /// a batch, each item's error) as the body. Pages keep the framework's handling.
    /// </summary>
    public class ApiExceptionFilter : IExceptionFilter, ITransientDependency
    {
        private readonly IUiApiExceptionFilter _exceptionFilter;

        public ApiExceptionFilter(IUiApiExceptionFilter exceptionFilter)
        {
            _exceptionFilter = exceptionFilter;
        }

        public ILogger Logger { get; set; } = NullLogger.Instance;

        public void OnException(ExceptionContext context)
        {
            if (context.ActionDescriptor is not ControllerActionDescriptor action || action.IsFromController<BaseMvcController>())
            {
                return;
            }

            var attributes = action.MethodInfo.GetCustomAttributes<ExceptionHandlingAttribute>(true).ToList();
            var details = _exceptionFilter.Execute(new ExceptionFilterParams(Logger, context.Exception,
                context.HttpContext.RequestAborted.IsCancellationRequested, attributes, new RequestContextData("Api")));
            var body = details.StatusCode == HttpStatusCode.MultiStatus
                ? details.MultipleErrorResults
                : (object)details.SingleErrorResult ?? new ErrorResult(details.ErrorMessage, (int)details.ErrorCode);
            context.Result = new ObjectResult(body) { StatusCode = (int)details.StatusCode };
            context.ExceptionHandled = true;
        }
    }
}
