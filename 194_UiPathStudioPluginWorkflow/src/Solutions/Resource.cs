/*
 * JSON model of a solution resource with key, name, kind and folders. Null folders become an empty
 * array, though the public setter can later replace Folders.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.Studio.Plugin.Workflow.Solutions;

public class Resource
{
    public Resource(string key, string name, SolutionResourceKind kind, Folder[] folders)
    {
        Key = key;
        Name = name;
        Kind = kind;
        Folders = folders ?? Array.Empty<Folder>();
    }

    [JsonProperty("key")]
    public string Key { get; }
    
    [JsonProperty("name")]
    public string Name { get; }
    
    [JsonProperty("kind")]
    public SolutionResourceKind Kind { get; }

    [JsonProperty("folders")]
    public Folder[] Folders { get; set; }
}
