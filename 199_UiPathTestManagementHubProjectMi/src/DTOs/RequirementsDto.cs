/*
 * Holds a batch of requirements as the root object of an import file.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs
{
    /// <summary>
    /// The schema attribute maps this type to two numbered JSON files under objects/requirements;
    /// Requirements stays null if the key is absent.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [ProjectImportSchema("objects/requirements", "requirements-1.json,requirements-2.json")]
    public class RequirementsDto : BaseDto
    {
        /// <summary>
        /// The requirements.
        /// </summary>
        [IntroducedIn("1.0.0")]
        [JsonProperty("requirements")]
        public IEnumerable<RequirementDto> Requirements { get; set; }
    }
}
