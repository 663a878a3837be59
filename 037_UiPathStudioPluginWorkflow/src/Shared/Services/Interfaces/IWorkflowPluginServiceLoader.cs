using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Profile;

namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces
{
    /// <summary>
    /// A part of the workflow plug-in that sets up its own services when the plug-in starts: first its
    /// proxies, then its tool windows.
    /// </summary>
    public interface IWorkflowPluginServiceLoader
    {
        void InitializeProxies(IServiceResolver serviceResolver, IProfile profile);

        void RegisterTools(IServiceResolver serviceResolver, IProfile profile);
    }
}
