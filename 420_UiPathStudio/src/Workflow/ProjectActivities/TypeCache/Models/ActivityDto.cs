/*
 * Describes one activity or trigger from a search, with its package number, type name, icon,
 * description, platform, required capabilities, help link and tags.
 */
using Newtonsoft.Json;

namespace UiPath.Studio.Workflow.ProjectActivities.TypeCache.Models
{
    public class ActivityDto
    {
        public int PackageId { get; set; }
        public string SvgIconUrl { get; set; }
        public string DisplayName { get; set; }
        public string AssemblyQualifiedName { get; set; }
        public string Description { get; set; }
        public string Category { get; set; }
        public string Configuration { get; set; }
        public bool IsExperimental { get; set; }
        public string UiPathActivityTypeId { get; set; }
        /// <summary>
        /// True only when UiPathActivityTypeId is non-empty.
        /// </summary>
        public bool IsDynamicActivity => !string.IsNullOrEmpty(this.UiPathActivityTypeId);
        /// <summary>
        /// Json.NET reads and writes this property under the name Type, not TriggerType.
        /// </summary>
        [JsonProperty(PropertyName = "Type")]
        public string TriggerType { get; set; }
        /// <summary>
        /// Nullable, so a missing platform stays distinct from CrossPlatform, the enum's zero
        /// value.
        /// </summary>
        public TargetPlatformDto? TargetPlatform { get; set; }
        public CapabilityDto[] RequiredCapabilities { get; set; }
        public string HelpUrlTemplate { get; set; }
        public string[] Tags { get; set; }

    }
}
