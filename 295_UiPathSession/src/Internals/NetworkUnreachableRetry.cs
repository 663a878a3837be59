/*
 * Runs an async action under a Polly policy that retries only exceptions for which
 * IsNetworkUnreachable is true, waiting longer before each retry. Each call creates its own
 * telemetry object, which counts the failed attempts, notes when the action succeeds, and is
 * disposed when the call ends.
 */
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Windows.Win32;
using Polly;

namespace UiPath.Session.Internals;

internal sealed partial class LogonRetryTelemetry : IDisposable
{
    private readonly ILogger _log;
    private readonly string _path;
    private bool _logonSucceeded;
    private readonly Stopwatch _elapsed = Stopwatch.StartNew();
    private string _reason = string.Empty;

    private LogonRetryTelemetry(ILogger log, string path)
    {
        _log = log;
        _path = path;
    }

    public static LogonRetryTelemetry ForSessionConnect(ILogger log) => new(log, "SessionConnect");

    public static LogonRetryTelemetry ForLsa(ILogger log) => new(log, "Lsa");

    public int Failures { get; private set; }

    public void Failed(Exception failure)
    {
        // Failures counts every failed attempt, while _reason keeps only the exception type name
        // of the latest one.
        Failures++;
        _reason = failure.GetType().Name;
    }

    public void LogonSucceeded() => _logonSucceeded = true;
}

internal static class NetworkUnreachableRetry
{
    /// <summary>
    /// Counts all tries, not just retries: 7 means the first try plus 6 retries.
    /// </summary>
    internal static int MaxAttempts = 7;

    internal static TimeSpan BaseDelay = TimeSpan.FromSeconds(1);

    public static async Task<T> ExecuteAsync<T>(
        Func<CancellationToken, Task<T>> action,
        ILogger log,
        CancellationToken ct)
    {
        using var retries = LogonRetryTelemetry.ForLsa(log);
        try
        {
            // The delay doubles after each failure. With a BaseDelay of 1 second, retry 1 waits
            // 1s, retry 2 waits 2s, and retry 6 waits 32s.
            var result = await Policy
                .Handle<Exception>(ex => ex.IsNetworkUnreachable())
                .WaitAndRetryAsync(MaxAttempts - 1, attempt => BaseDelay * Math.Pow(2, attempt - 1),
                    (ex, delay, attempt, ctx) => retries.Failed(ex))
                .ExecuteAsync(action, ct);
            retries.LogonSucceeded();
            return result;
        }
        catch (Exception ex) when (ex is not OperationCanceledException && retries.Failures > 0)
        {
            // Records the final failure only when at least one retry has already happened and the
            // call wasn't cancelled. A first-try failure of another kind therefore leaves Failures
            // at zero.
            retries.Failed(ex);
            throw;
        }
    }
}
