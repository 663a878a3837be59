/*
 * Holds resource and folder definitions. Both lists start empty, so callers can add to them
 * without null checks.
 */
using System.Collections.Generic;
using UiPath.ResourceBuilder.Models.FileDefinitions;

namespace UiPath.ResourceBuilder.Models.Internal;

public class SolutionResources
{
    public List<ResourceDefinition> Resources { get; set; } = [];
    public List<FolderDefinition> Folders { get; set; } = [];
}
