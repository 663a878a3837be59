/*
 * Folder serialized to JSON under lower-case names, holding key, path, qualified name and
 * resources. A null resources argument becomes an empty array, and since only the constructor sets
 * Resources, it is never null.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.Studio.Plugin.Workflow.Solutions;

public class Folder
{
    public Folder(string fullyQualifiedName, string path, string key, Resource[] resources)
    {
        Key = key;
        Path = path;
        Resources = resources ?? Array.Empty<Resource>();
        FullyQualifiedName = fullyQualifiedName;
    }
    
    [JsonProperty("key")]
    public string Key { get; }
    
    [JsonProperty("path")]
    public string Path { get; }
   
    [JsonProperty("resources")]
    public Resource[] Resources { get; }
    
    [JsonProperty("fullyQualifiedName")]
    public string FullyQualifiedName { get; }
}
