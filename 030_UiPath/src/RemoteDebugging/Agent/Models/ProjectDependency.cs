/*
 * A package dependency given as a name and version string pair.
 */
namespace UiPath.RemoteDebugging.Agent.Models;

public class ProjectDependency
{
    public ProjectDependency()
    {
    }

    public string Name { get; set; }

    public string Version { get; set; }
}
