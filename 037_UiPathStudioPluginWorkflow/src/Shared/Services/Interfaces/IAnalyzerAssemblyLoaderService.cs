namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

/// <summary>
/// Loads the workflow analyzer's rules from the assemblies of a container.
/// </summary>
public interface IAnalyzerAssemblyLoaderService
{
    void LoadAssemblies(IAssemblyContainer container);
}
