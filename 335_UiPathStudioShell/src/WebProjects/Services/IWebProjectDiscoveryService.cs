namespace UiPath.Studio.Shell.WebProjects.Services;

/// <summary>Tells whether a project is linked to a project of the web designer.</summary>
public interface IWebProjectDiscoveryService
{
    bool IsWebProject(Studio.Contracts.IProject project);
}
