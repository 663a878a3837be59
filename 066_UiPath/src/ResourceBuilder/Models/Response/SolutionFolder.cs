/*
 * Folder with a required fully qualified name and path. SolutionResource.MapFolders later rewrites
 * Path.
 */
using System.ComponentModel.DataAnnotations;

namespace UiPath.ResourceBuilder.Models.Response;

public class SolutionFolder
{
    public required string FullyQualifiedName { get; set; }
    public required string Path { get; set; }
}
