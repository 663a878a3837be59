using UiPath.Studio.Analytics.Contracts;
using UiPath.Studio.Analytics.Helpers;
using UiPath.Studio.Plugin.Workflow.Services.Interfaces;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Services.Interfaces;

/// <summary>Loads, in the workflow domain, the services of the assemblies of a container.</summary>
public interface ISecondDomainLoaderService
{
    AppDomainAwaitable<bool> LoadFromContainerAsync(IAssemblyContainer assemblyContainer);
}
