using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using UiPath.TestManagementHub.Common.Configurations;

namespace UiPath.TestManagementHub.Common.Helper;

/// <summary>
/// Runs an action again when it throws, up to a number of attempts, waiting between attempts.
/// </summary>
public static class Retry
{
    private static IOptions<ApplicationConfiguration> _applicationConfiguration;

    /// <summary>
    /// Called once at start-up with the application settings, before the first request.
    /// </summary>
    public static void Initialize(IOptions<ApplicationConfiguration> applicationConfiguration)
    {
        _applicationConfiguration = applicationConfiguration;
    }

    public static Task<T> IfThrowsAsync<T>(Func<Task<T>> action, ILogger logger = null, int maxAttempts = 3, int delayMilliseconds = 100)
        => IfThrowsAsync(action, logger, _ => true, maxAttempts, delayMilliseconds);

    /// <summary>
    /// Retries only the exceptions that shouldRetry accepts; any other is thrown at once.
    /// </summary>
    public static Task IfThrowsAsync(this Func<Task> action, ILogger logger, Func<Exception, bool> shouldRetry, int maxAttempts = 3, int delayMilliseconds = 100)
        => IfThrowsAsync(async () =>
        {
            await action();
            return true;
        }, logger, shouldRetry, maxAttempts, delayMilliseconds);

    private static async Task<T> IfThrowsAsync<T>(Func<Task<T>> action, ILogger logger, Func<Exception, bool> shouldRetry, int maxAttempts, int delayMilliseconds)
    {
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                return await action();
            }
            catch (Exception exception) when (attempt < maxAttempts && shouldRetry(exception))
            {
                logger?.LogWarning(exception, $"Attempt {attempt} of {maxAttempts} failed, retrying.");
                await Task.Delay(delayMilliseconds * attempt);
            }
        }
    }

    /// <summary>
    /// The same for a synchronous action: it is run again when it throws, with the same waits.
    /// </summary>
    /// <summary>
    /// A value-returning action that is run again only for the exceptions shouldRetry accepts.
    /// </summary>
    public static Task<T> IfThrowsAsync<T>(Func<Task<T>> action, ILogger logger, Func<Exception, bool> shouldRetry) =>
        IfThrowsAsync(action, logger, shouldRetry, 3, 100);

    public static void IfThrows(Action action, ILogger logger = null, int maxAttempts = 3, int delayMilliseconds = 100)
    {
        for (var attempt = 1; ; attempt++)
        {
            try
            {
                action();
                return;
            }
            catch (Exception exception) when (attempt < maxAttempts)
            {
                logger?.LogWarning(exception, $"Attempt {attempt} of {maxAttempts} failed, retrying.");
                System.Threading.Thread.Sleep(delayMilliseconds * attempt);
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
