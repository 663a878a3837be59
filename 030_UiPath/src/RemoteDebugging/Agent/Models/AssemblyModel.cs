/*
 * Describes one resolved assembly by name, full name and path for JSON transfer; the cache
 * directory is left out of serialized output.
 */
using Newtonsoft.Json;

namespace UiPath.RemoteDebugging.Agent.Models;

public class AssemblyModel
{
    public AssemblyModel()
    {
    }
    
    public string Name { get; set; }
    
    public string FullName { get; set; }

    public string Location { get; set; }

    [JsonIgnore]
    public string CacheDirectory { get; set; }
}
