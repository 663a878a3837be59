using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

/// <summary>
/// Export settings for a project migration job. Every flag defaults to true, so a JSON body that
/// leaves a flag out still exports that kind of data. Leaving out requirements, for example, needs
/// an explicit "exportRequirements": false. Changing a default changes what callers get when they
/// send no options. The JSON key for ExportObjectLabels is "exportObjectLabels".
/// </summary>
[IntroducedIn("1.0.0")]
public class ProjectExportJobOptionsDto : ProjectMigrationJobOptionsBaseDto
{
    /// <summary>
    /// Configures whether or not project requirements are included in the export.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("exportRequirements")]
    public bool ExportRequirements { get; set; } = true;
    
    /// <summary>
    /// Configures whether or not project test cases are included in the export.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("exportTestCases")]
    public bool ExportTestCases { get; set; } = true;

    /// <summary>
    /// Configures whether or not project test sets are included in the export.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("exportTestSets")]
    public bool ExportTestSets { get; set; } = true;
    
    /// <summary>
    /// Configures whether or not project labels are included in the export.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("exportObjectLabels")]
    public bool ExportObjectLabels { get; set; } = true;

    /// <summary>
    /// Configures whether or not project custom field data is included in the export.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("exportCustomFieldValues")]
    public bool ExportCustomFieldValues { get; set; } = true;

    /// <summary>
    /// Configures whether or not project object attachments are included in the export.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("exportAttachments")]
    public bool ExportAttachments { get; set; } = true;


    /// <summary>
    /// Configures whether or not automation information should be included in the export.
    /// </summary>
    [IntroducedIn("1.0.0")]
    [JsonProperty("includeAutomationInformation")]
    public bool IncludeAutomationInformation { get; set; } = true;
}
