using Microsoft.Extensions.Logging;

namespace UiPath.Session.Internals;

internal sealed partial class LogonRetryTelemetry
{
    /// <summary>
    /// Reports the retries once the logon is over; a logon that went through on its first try has
    /// nothing to report.
    /// </summary>
    public void Dispose()
    {
        if (Failures == 0)
        {
            return;
        }

        _elapsed.Stop();
        LogRetries(_log, _path, _logonSucceeded, Failures, _elapsed.ElapsedMilliseconds, _reason);
    }

    [LoggerMessage(Level = LogLevel.Information, Message = "Logon retry ({Path}): succeeded {Succeeded} after {Failures} failure(s) in {ElapsedMs} ms, last failure {Reason}")]
    private static partial void LogRetries(ILogger logger, string path, bool succeeded, int failures, long elapsedMs, string reason);
}
