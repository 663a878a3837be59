namespace UiPath.Studio.Contracts.EnvironmentSync
{
    /// <summary>The process's current directory, as the studio keeps it in step with the open project.</summary>
    public interface ICurrentDirectoryService
    {
    }
}
