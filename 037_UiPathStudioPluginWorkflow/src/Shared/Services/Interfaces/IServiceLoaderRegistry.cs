namespace UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

/// <summary>
/// Takes the services that load activity services from the project's assemblies; each one runs
/// whenever the project's assemblies are loaded.
/// </summary>
public interface IServiceLoaderRegistry
{
    void RegisterServiceLoader(IActivitiesServiceLoader service);
}
