/*
 * Empty response service with a parameterless factory delegate; registered as transient.
 */
namespace UiPath.Studio.ProjectCleanup.Host
{
    public sealed class ProjectCleanupHostIpcResponseService : IProjectCleanupHostIpcResponseService
    {
        public delegate IProjectCleanupHostIpcResponseService Factory();
    }
}
