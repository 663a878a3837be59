/*
 * Resource info with folder references. MapFolders sets each folder's Key from the definition
 * stored under its fully qualified name, and the dictionary indexer throws KeyNotFoundException
 * when any name is missing.
 */
using System.Collections.Generic;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.Solutions.Core.Abstractions;

namespace UiPath.ResourceBuilder.Models.Response;

public class DeploymentResource : ResourceInfo
{
    public List<FolderReference> Folders { get; set; } = [];
    
    public void MapFolders(Dictionary<string, FolderDefinition> foldersDictionary)
    {
        foreach(var folder in this.Folders)
            folder.Key = foldersDictionary[folder.FullyQualifiedName].Key;
    }
}
