namespace UiPath.Semantic.Activities.Models;

/// <summary>
/// What a program says about itself when its operations begin: the consumer, its session, process and framework.
/// </summary>
internal class OperationContextParameters
{
    public string Consumer { get; init; }

    public string SessionId { get; init; }

    public string ProcessName { get; init; } = System.Diagnostics.Process.GetCurrentProcess().ProcessName;

    public string TargetFramework { get; init; } = Environment.Version.ToString();

    /// <summary>The robot job, its folder and who started it, when a job runs the program.</summary>
    public string JobId { get; init; }

    public string FolderId { get; init; }

    public string InitiatedBy { get; init; }
}

/// <summary>
/// The context of one operation, sent with the server requests it makes; the HTTP client builder keeps it up to
/// date as the operation's ids change.
/// </summary>
internal class OperationContext
{
    public string OperationId { get; set; }

    public string Consumer { get; set; }

    public string SessionId { get; set; }

    public string ProcessName { get; set; }

    public string TargetFramework { get; set; }

    public string BuildVersion { get; set; }

    public string DestinationId { get; set; }

    public string FolderId { get; set; }

    public string JobId { get; set; }

    public string InitiatedBy { get; set; }

    public string UserName { get; set; }
}
