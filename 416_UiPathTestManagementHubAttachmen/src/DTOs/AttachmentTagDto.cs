/*
 * Links one tag string to an attachment; bare JsonProperty attributes keep the C# property names
 * as JSON keys.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Attachment.Abstractions.DTOs;

public class AttachmentTagDto
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Guid AttachmentId { get; set; }

    [JsonProperty]
    public string Tag { get; set; }
}
