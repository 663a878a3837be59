namespace UiPath.Studio.ProjectCleanup.Host
{
    /// <summary>
    /// Response contract of the host; it has no members.
    /// </summary>
    public interface IProjectCleanupHostIpcResponseService
    {
    }
}
