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
/// The context of one operation, sent with the server requests it makes.
/// </summary>
internal class OperationContext
{
    public string OperationId { get; init; }

    public string Consumer { get; init; }

    public string SessionId { get; init; }

    public string ProcessName { get; init; }

    public string TargetFramework { get; init; }

    public string BuildVersion { get; init; }

    public string DestinationId { get; init; }

    public string FolderId { get; init; }

    public string JobId { get; init; }

    public string InitiatedBy { get; init; }

    public string UserName { get; init; }
}
