/*
 * Groups resolved assemblies with resources, each string key mapping to its own list of
 * assemblies.
 */
namespace UiPath.RemoteDebugging.Agent.Models;

public class ResolvedDependencies
{
    public ResolvedDependencies()
    {
    }
    
    public List<AssemblyModel> Assemblies { get; set; }

    public Dictionary<string, List<AssemblyModel>> Resources { get; set; }
}
