/*
 * Settable implementation of the call-args interface holding a cancellation token.
 */
using System.Threading;

namespace UiPath.Studio.ProjectCleanup.Host
{
    public class ProjectCleanupHostServiceCallArgs : IProjectCleanupHostServiceCallArgs
    {
        public CancellationToken CancellationToken { get; set; }
    }
}
