/*
 * Writes each exception the base logger lets through to System.Diagnostics.Trace as an error,
 * preceded by the request method and URI.
 */
using System.Diagnostics;
using System.Web.Http.ExceptionHandling;

namespace UiPath.MobileAutomation.Runtime.WebDriverProxy.Logging
{
    internal class TraceExceptionLogger : ExceptionLogger
    {
        public override void LogCore(ExceptionLoggerContext context)
        {
			Trace.TraceError(string.Format("{0} {1} {2} {3}", context.Request.Method, context.Request.RequestUri, System.Environment.NewLine, context.Exception));
        }
    }
}
