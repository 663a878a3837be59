/*
 * Holds the options of a migration job as a data object mapped to JSON.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs
{
    [IntroducedIn("1.0.0")]
    public class MigrationJobOptionsDto : BaseDto
    {
        /// <summary>
        /// This defaults to true, so JSON without this key keeps automation information.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("preserveAutomationInformation")]
        public bool PreserveAutomationInformation { get; set; } = true;
    }
}
