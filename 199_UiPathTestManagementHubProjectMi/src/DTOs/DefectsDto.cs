/*
 * Wraps the defect list, and its ProjectImportSchema attribute maps it to objects/defects with
 * files defects-1.json and defects-2.json.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn("1.0.0")]
[ProjectImportSchema("objects/defects", "defects-1.json,defects-2.json")]
public class DefectsDto : BaseDto
{
    [IntroducedIn("1.0.0")]
    [JsonProperty("defects")]
    public IEnumerable<DefectDto> Defects { get; set; }
}
