/*
 * Resource info with its solution folders. MapFolders sets each folder's Path from the definition
 * with the same fully qualified name, or to an empty string when none matches. The
 * SolutionDefinition overload builds that dictionary on every call, so callers mapping many
 * resources can build it once and pass it to the dictionary overload.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using UiPath.ResourceBuilder.Models.FileDefinitions;
using UiPath.Solutions.Core.Abstractions;
using Microsoft.Extensions.Options;

namespace UiPath.ResourceBuilder.Models.Response;

public class SolutionResource : ResourceInfo
{
    public List<SolutionFolder> Folders { get; set; } = [];

    public void MapFolders(SolutionDefinition solution)
    {
        var foldersDictionary = solution.GetFolderDictionary();
        MapFolders(foldersDictionary);
    }

    public void MapFolders(Dictionary<string, FolderDefinition> foldersDictionary)
    {
        foreach(var folder in this.Folders)
            folder.Path = foldersDictionary.TryGetValue(folder.FullyQualifiedName, out var folderDefinition) 
                ? folderDefinition.Path 
                : string.Empty;
    }
}
