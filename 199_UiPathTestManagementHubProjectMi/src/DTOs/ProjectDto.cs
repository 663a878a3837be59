using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.JsonConverters;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs
{
    /// <summary>
    /// Project data carried in a migration package. Name and Prefix are capped at 255 characters by
    /// MaxLength and are passed to TrimPropertyValueConverter with the same 255. Keep the two
    /// numbers equal when changing either. Prefix is written under the JSON key "projectPrefix",
    /// not "prefix". Every string starts empty rather than null.
    /// </summary>
    [IntroducedIn("1.0.0")]
    public class ProjectDto : BaseDto
    {
        /// <summary>
        /// Gets or sets the Name of the Project.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("name")]
        [MaxLength(255)]
        [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
        public string Name { get; set; } = string.Empty;
        
        /// <summary>
        /// Gets or sets the project description.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("description")]
        public string Description { get; set; } = string.Empty;
        
        /// <summary>
        /// Gets or sets the test case prefix for the project. This property is used for import conflicts,
        /// in case there is already an existing project with a prefix equal to the one defined by this property.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("projectPrefix")]
        [MaxLength(255)]
        [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
        public string Prefix { get; set; } = string.Empty;
    }
}
