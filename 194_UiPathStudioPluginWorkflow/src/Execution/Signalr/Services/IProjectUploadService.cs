using System.Threading;
using System.Threading.Tasks;
using UiPath.Executor.Debugger.Client.Models;

namespace UiPath.Studio.Plugin.Workflow.Execution.Signalr.Services
{
    /// <summary>
    /// Sends the project's files to the remote robot's storage before a remote debugging session
    /// starts, and takes them away after it.
    /// </summary>
    public interface IProjectUploadService
    {
        /// <summary>Prepares the upload of the project that the options name to the server; returns the size to send.</summary>
        Task<long> InitializeUploading(ExecutionStartOptionsSlim startOptions, string serverUrl, CancellationToken cancellationToken);

        Task UploadAll(CancellationToken cancellationToken);

        Task Cleanup();
    }
}
