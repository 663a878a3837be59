using UiPath.Studio.Contracts.Logs;

namespace UiPath.Studio.Plugin.Workflow.Extensions;

/// <summary>
/// What kind of verification an output window entry reports.
/// </summary>
public static class LogEntryViewModelExtensions
{
    public const string AssertPassTag = "AssertPass";
    public const string AssertFailTag = "AssertFail";

    public static bool IsAssertPass(this ILogEntryViewModel logEntry) => logEntry?.Tag == AssertPassTag;

    public static bool IsAssertFail(this ILogEntryViewModel logEntry) => logEntry?.Tag == AssertFailTag;
}
