/*
 * Describes one activity or trigger returned by the type cache; one type serves both lists.
 */
using Newtonsoft.Json;

namespace UiPath.Studio.Orchestrator.TypeCache.Models;

public class ActivityDto
{
    public int PackageId { get; set; }

    public string SvgIconUrl { get; set; }

    public string DisplayName { get; set; }

    public string AssemblyQualifiedName { get; set; }

    public string Description { get; set; }

    public string Category { get; set; }

    public bool IsEnabled { get; set; }

    /// <summary>
    /// Bound to the JSON field "Type", so the wire name differs from this property name.
    /// </summary>
    [JsonProperty(PropertyName = "Type")]
    public string TriggerType { get; set; }

    public CapabilityDto[] RequiredCapabilities { get; set; }
}
