/*
 * Describes one resource overwrite by its package resource type, a relative key and an entity id.
 * Each field is required with empty strings rejected, and both string fields are tagged
 * solution-internal. Inside the class, the name ResourceType means the property, so the alias is
 * what lets the attribute arguments reach the core ResourceType enum.
 */
using System.ComponentModel.DataAnnotations;
using UiPath.Orchestrator.AutomationSolutions.Core.Attributes;
using UiPath.Orchestrator.AutomationSolutions.Core.Enums;
using UiPath.Orchestrator.Packages.Bindings;
using SolutionResourceType = UiPath.Orchestrator.AutomationSolutions.Core.Enums.ResourceType;

namespace UiPath.Orchestrator.AutomationSolutions.Resources.Process.V1;

public class ResourceOverwriteSpec
{
    /// <summary>
    /// The type of the overwritten resource.
    /// </summary>
    [Required(AllowEmptyStrings = false)]
    [EnumResourceType(typeof(PackageResourceType))]
    public PackageResourceType ResourceType { get; set; }

    /// <summary>
    /// The relative name of the resource.
    /// </summary>
    [Required(AllowEmptyStrings = false)]
    [ResourceType(SolutionResourceType.SolutionInternal)]
    public string ResourceKey { get; set; }

    /// <summary>
    /// Required and non-empty like ResourceKey.
    /// </summary>
    [Required(AllowEmptyStrings = false)]
    [ResourceType(SolutionResourceType.SolutionInternal)]
    public string EntityId { get; set; }
}
