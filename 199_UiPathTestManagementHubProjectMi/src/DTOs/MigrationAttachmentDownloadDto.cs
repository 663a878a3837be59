/*
 * Pairs an attachment id and file name with a Stream. Its bare JsonProperty attributes give no
 * names, so the properties keep their C# names.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Attributes;

namespace UiPath.TestManagementHub.ProjectMigration.Abstractions.DTOs;

[IntroducedIn("1.0.0")]
public class MigrationAttachmentDownloadDto : BaseDto
{
    [IntroducedIn("1.0.0")]
    [JsonProperty]
    public Guid Id { get; set; }

    [IntroducedIn("1.0.0")]
    [JsonProperty]
    public Stream Stream { get; set; }

    [IntroducedIn("1.0.0")]
    [JsonProperty]
    public string FileName { get; set; }
}
