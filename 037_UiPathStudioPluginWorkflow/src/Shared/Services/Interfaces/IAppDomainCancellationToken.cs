using System.Activities;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    /// <summary>
    /// Cancellation that works across app domains.
    /// </summary>
    public interface IAppDomainCancellationToken
    {
        /// <summary>
        /// Throws an <see cref="AppDomainOperationCanceledException"/> when cancellation has been requested.
        /// </summary>
        void ThrowIfCancellationRequested();
    }
}
