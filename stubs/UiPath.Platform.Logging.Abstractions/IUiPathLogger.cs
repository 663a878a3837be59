// Stand-in for the maker's UiPath.Platform.Logging.Abstractions package: a logger typed by the
// class that logs, resolved from the service container.
using Microsoft.Extensions.Logging;

namespace UiPath.Platform.Logging.Abstractions
{
    public interface IUiPathLogger : ILogger
    {
    }

    public interface IUiPathLogger<out T> : IUiPathLogger, ILogger<T>
    {
    }
}
