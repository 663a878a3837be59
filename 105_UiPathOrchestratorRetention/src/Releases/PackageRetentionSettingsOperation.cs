namespace UiPath.Orchestrator.Retention.Releases;

/// <summary>
/// The operation on a process's retention settings, and the keys of its errors.
/// </summary>
public static class PackageRetentionSettingsOperation
{
    public enum ErrorKey
    {
        InvalidRequest,
    }
}
