// Stand-in for the maker's UiPath.Platform.Logging.Abstractions package: IUiPathLogger<T> over the
// host's ILoggerFactory; register as services.AddSingleton(typeof(IUiPathLogger<>), typeof(UiPathLogger<>)).
using System;
using Microsoft.Extensions.Logging;

namespace UiPath.Platform.Logging.Abstractions
{
    public class UiPathLogger<T> : IUiPathLogger<T>
    {
        private readonly ILogger _logger;

        public UiPathLogger(ILoggerFactory loggerFactory)
        {
            _logger = loggerFactory.CreateLogger<T>();
        }

        public IDisposable BeginScope<TState>(TState state) where TState : notnull => _logger.BeginScope(state);

        public bool IsEnabled(LogLevel logLevel) => _logger.IsEnabled(logLevel);

        public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            => _logger.Log(logLevel, eventId, state, exception, formatter);
    }
}
