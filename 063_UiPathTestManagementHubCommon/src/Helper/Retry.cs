using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace UiPath.TestManagementHub.Common.Helper;

/// <summary>
/// Runs an action again when it throws, up to a number of attempts, waiting between attempts.
/// </summary>
public static class Retry
{
    public static async Task<T> IfThrowsAsync<T>(Func<Task<T>> action, ILogger logger = null, int maxAttempts = 3, int delayMilliseconds = 100)
    {
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                return await action();
            }
            catch (Exception exception) when (attempt < maxAttempts)
            {
                logger?.LogWarning(exception, $"Attempt {attempt} of {maxAttempts} failed, retrying.");
                await Task.Delay(delayMilliseconds * attempt);
            }
        }
    }

    /// <summary>
    /// As below, retrying only the exceptions that <paramref name="shouldRetry"/> accepts.
    /// </summary>
    public static async Task IfThrowsAsync(Func<Task> action, ILogger logger, Func<Exception, bool> shouldRetry, int maxAttempts = 3, int delayMilliseconds = 100)
    {
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                await action();
                return;
            }
            catch (Exception exception) when (attempt < maxAttempts && shouldRetry(exception))
            {
                logger?.LogWarning(exception, $"Attempt {attempt} of {maxAttempts} failed, retrying.");
                await Task.Delay(delayMilliseconds * attempt);
            }
        }
    }

    public static Task IfThrowsAsync(Func<Task> action, ILogger logger = null, int maxAttempts = 3, int delayMilliseconds = 100)
    {
        return IfThrowsAsync(async () =>
        {
            await action();
            return true;
        }, logger, maxAttempts, delayMilliseconds);
    }
}
