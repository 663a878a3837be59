/*
 * Wraps an async action between two information log lines: the message before it runs, and the
 * message with the elapsed milliseconds after. There is one overload for actions without a result
 * and one for actions with a result.
 */
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.Threading.Tasks;

namespace UiPath.ResourceCatalogService.Tools.Core;

public static class LoggingHelpers
{
    private const string BeginMessageTemplate = "{}";
    private const string EndMessageTemplate = "{} [DONE in {}ms]";

    public static async Task TimedExecution(this ILogger logger, string message, Func<Task> action)
    {
        logger.LogInformation(BeginMessageTemplate, message);
        var sw = Stopwatch.StartNew();

        // If the action throws, the exception propagates and no DONE line is written, so a missing
        // DONE line marks a step that failed.
        await action();

        sw.Stop();
        logger.LogInformation(EndMessageTemplate, message, sw.ElapsedMilliseconds);
    }

    public static async Task<T> TimedExecution<T>(this ILogger logger, string message, Func<Task<T>> action)
    {
        logger.LogInformation(BeginMessageTemplate, message);
        var sw = Stopwatch.StartNew();

        var response = await action();

        sw.Stop();
        logger.LogInformation(EndMessageTemplate, message, sw.ElapsedMilliseconds);

        return response;
    }
}
