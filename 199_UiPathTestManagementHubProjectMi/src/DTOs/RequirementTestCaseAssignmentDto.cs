/*
 * Links one requirement to one test case by their string IDs. Each ID is limited to 255 characters
 * by MaxLength and by a converter given the same limit.
 */
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;
using UiPath.TestManagementHub.Common.JsonConverters;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs
{
    /// <summary>
    /// Neither ID has a default value, so both stay null when the JSON omits them; RequirementId
    /// has the same string type as RequirementDto.Id.
    /// </summary>
    [IntroducedIn("1.0.0")]
    public class RequirementTestCaseAssignmentDto : BaseDto
    {
        /// <summary>
        /// The Requirement ID.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("requirementId")]
        [MaxLength(255)]
        [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
        public string RequirementId { get; set; }

        /// <summary>
        /// The Test Case ID.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("testCaseId")]
        [MaxLength(255)]
        [JsonConverter(typeof(TrimPropertyValueConverter), 255)]
        public string TestCaseId { get; set; }
    }
}
