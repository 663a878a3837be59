using System.Threading;
using System.Threading.Tasks;
using System.Web.Http.Filters;
using UiPath.MobileAutomation.Logger;

namespace UiPath.MobileAutomation.Runtime.WebDriverProxy.Logging
{
	/// <summary>
	/// Logs controller action exceptions through the injected trace logger, once each. It does not
	/// handle them.
	/// </summary>
	internal class LogExceptionFilter : ExceptionFilterAttribute
	{
		private readonly ITraceLogger _traceLogger;

		public LogExceptionFilter(ITraceLogger traceLogger)
		{
			_traceLogger = traceLogger;
		}

		public override void OnException(HttpActionExecutedContext context)
		{
			if (context != null)
			{
				_traceLogger.Log(System.Diagnostics.TraceLevel.Error, $"{context.Request.Method} {context.Request.RequestUri} {context.Response?.StatusCode} {System.Environment.NewLine} {context.Exception}");
			}

			base.OnException(context);
		}

		public override Task OnExceptionAsync(HttpActionExecutedContext context, CancellationToken cancellationToken)
		{
			if (context != null)
			{
				// Request and Response may be absent here, so each one is read null-conditionally.
				_traceLogger.Log(System.Diagnostics.TraceLevel.Error, $"{context.Request?.Method} {context.Request?.RequestUri} {context.Response?.StatusCode} {System.Environment.NewLine} {context.Exception}");
			}

			// The base would call OnException, which logs the same exception again.
			return Task.FromResult(0);
		}
	}
}
