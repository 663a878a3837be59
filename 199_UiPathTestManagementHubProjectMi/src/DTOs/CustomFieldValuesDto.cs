/*
 * Wraps the list of custom field values, and its ProjectImportSchema attribute ties it to
 * objects/customfieldvalues with files customfieldvalues-1.json and customfieldvalues-2.json.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn("1.0.0")]
[ProjectImportSchema("objects/customfieldvalues", "customfieldvalues-1.json,customfieldvalues-2.json")]
public class CustomFieldValuesDto : BaseDto
{
    [IntroducedIn("1.0.0")]
    [JsonProperty("customFieldValues")]
    public IEnumerable<CustomFieldValueDto> CustomFieldValues { get; set; }
}
