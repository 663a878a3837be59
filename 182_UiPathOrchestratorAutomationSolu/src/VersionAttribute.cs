/*
 * Class attribute that holds the API version string of a resource DTO.
 */
namespace UiPath.Orchestrator.AutomationSolutions;

[AttributeUsage(AttributeTargets.Class)]
public sealed class VersionAttribute : Attribute
{
    public VersionAttribute(string version)
    {
        Version = version;
    }

    public string Version { get; set; }
}
