using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Console;

namespace UiPath.ResourceCatalogService.Tools.Core;

public static class ConsoleLoggerFactory
{
    // The console logger writes from a queue; disposing the factory at exit flushes what is queued.
    static ConsoleLoggerFactory() => AppDomain.CurrentDomain.ProcessExit += (_, _) => Instance.Dispose();

    /// <summary>
    /// A single factory shared by the whole process, disposed when the process exits.
    /// </summary>
    public static ILoggerFactory Instance { get; } = LoggerFactory.Create(builder =>
    {
        builder.AddSimpleConsole(options =>
        {
            options.ColorBehavior = LoggerColorBehavior.Enabled;
            options.SingleLine = true;
            options.UseUtcTimestamp = true;
            // The "hh" format gives a 12-hour clock with no AM or PM marker, so 13:05 is shown as
            // 01:05.
            options.TimestampFormat = "[dd/MM/yyyy hh:mm:ss.fff] ";
        });
    });

    public static ILogger CreateLogger<T>() => Instance.CreateLogger<T>();

    public static ILogger CreateLogger(string categoryName) => Instance.CreateLogger(categoryName);
}
