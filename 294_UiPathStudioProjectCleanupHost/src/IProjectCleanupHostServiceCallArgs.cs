/*
 * Carries a cancellation token for calls made into the cleanup host.
 */
using System.Threading;

namespace UiPath.Studio.ProjectCleanup.Host
{
    public interface IProjectCleanupHostServiceCallArgs
    {
        CancellationToken CancellationToken { get; }
    }
}
