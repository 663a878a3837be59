/*
 * JSON payload pairing a resource key and kind string with its PostFolderPayload, all fixed at
 * construction.
 */
using Newtonsoft.Json;

namespace UiPath.Studio.Plugin.Workflow.Solutions;

public class PostResourcePayload
{
    public PostResourcePayload(string key, string kind, PostFolderPayload folder)
    {
        Key = key;
        Kind = kind;
        Folder = folder;
    }

    [JsonProperty("key")]
    public string Key { get; }
    
    [JsonProperty("kind")]
    public string Kind { get; }
    
    [JsonProperty("folder")]
    public PostFolderPayload Folder { get; }
}
