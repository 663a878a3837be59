namespace UiPath.Studio.ProjectCleanup.Host
{
    /// <summary>
    /// Callback contract of the host: what the host may call back on its client; it calls nothing.
    /// </summary>
    public interface IProjectCleanupHostIpcCallback
    {
    }
}
