/*
 * Immutable folder reference for JSON, holding key, path and qualified name. PostResourcePayload
 * carries it as its folder.
 */
using Newtonsoft.Json;

namespace UiPath.Studio.Plugin.Workflow.Solutions;

public class PostFolderPayload
{
    public PostFolderPayload(string folderKey, string path, string fullyQualifiedName)
    {
        FolderKey = folderKey;
        Path = path;
        FullyQualifiedName = fullyQualifiedName;
    }
    
    [JsonProperty("folderKey")]
    public string FolderKey { get; }

    [JsonProperty("path")]
    public string Path { get; }
    
    [JsonProperty("fullyQualifiedName")]
    public string FullyQualifiedName { get; }
}
