using System.Threading.Tasks;
using UiPath.Studio.Ipc.Shared;

namespace UiPath.Studio.Plugin.Workflow.Contracts.Services
{
    /// <summary>
    /// Project process side of the package bindings service.
    /// </summary>
    public interface IPackageBindingsServiceProjectEndpoint : IIpcHandshake
    {
        /// <summary>
        /// The project in that directory was opened or its dependencies changed.
        /// </summary>
        Task<Void> ProjectUpdated(string currentProjectDirectory);
    }
}
