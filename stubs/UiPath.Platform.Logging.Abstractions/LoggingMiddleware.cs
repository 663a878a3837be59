// Stand-in for the maker's UiPath.Platform.Logging.Abstractions package: only the key under which
// a request's unhandled exception is left in HttpContext.Items for the request log.
namespace UiPath.Platform.Logging.Abstractions
{
    public class LoggingMiddleware
    {
        public const string ExceptionKey = "UiPath.Platform.Logging.Exception";
    }
}
