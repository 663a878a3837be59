/*
 * A folder definition carrying the resources it contains, starting empty.
 */
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder.Models;

public class FolderResources : FolderDefinition
{
    public List<ResourceInfo> Resources { get; set; } = [];
}
