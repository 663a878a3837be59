/*
 * Wraps the attachment list, and its ProjectImportSchema attribute ties it to the path
 * objects/attachments and the file names attachments-1.json and attachments-2.json.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn("1.0.0")]
[ProjectImportSchema("objects/attachments", "attachments-1.json,attachments-2.json")]
public class AttachmentsDto : BaseDto
{
    [IntroducedIn("1.0.0")]
    [JsonProperty("attachments")]
    public IEnumerable<AttachmentDto> Attachments { get; set; }
}
