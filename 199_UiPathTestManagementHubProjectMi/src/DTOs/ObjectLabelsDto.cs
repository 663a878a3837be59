/*
 * Wraps the label list, and its ProjectImportSchema attribute maps it to objects/objectlabels with
 * files objectlabels-1.json and objectlabels-2.json.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn("1.0.0")]
[ProjectImportSchema("objects/objectlabels", "objectlabels-1.json,objectlabels-2.json")]
public class ObjectLabelsDto : BaseDto
{
    [IntroducedIn("1.0.0")]
    [JsonProperty("objectLabels")]
    public IEnumerable<ObjectLabelDto> ObjectLabels { get; set; }
}
