/*
 * Shape of a project description: a name, a target framework and a string-to-string dependency
 * map.
 */
using UiPath.Shared;

namespace UiPath.RemoteDebugging.Agent.Tcp.Models;

public class ProjectJson
{
    public string? Name { get; set; }
    public TargetFramework? TargetFramework { get; set; }
    public Dictionary<string, string>? Dependencies { get; set; }
}
