using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

/// <summary>
/// Import settings for a project migration job. PreserveAutomationInformation defaults to true, so
/// automation information is kept unless a caller sends false. Only test case objects are affected.
/// </summary>
[IntroducedIn("1.0.0")]
public class ProjectImportJobOptionsDto : ProjectMigrationJobOptionsBaseDto
{
    /// <summary>
    /// Configures whether the automation information defined on the test cases should be preserved or not when
    /// the connector package is installed. This is relevant only for test case objects.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("preserveAutomationInformation")]
    public bool PreserveAutomationInformation { get; set; } = true;
}
