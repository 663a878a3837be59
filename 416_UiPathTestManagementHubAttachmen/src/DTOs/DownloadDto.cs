/*
 * Returned by the download methods of both attachment services, pairing an id and file name with
 * the content Stream.
 */
using System;
using System.IO;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Attachment.Abstractions.DTOs;

public class DownloadDto
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public Stream Stream { get; set; }

    [JsonProperty]
    public string FileName { get; set; }
}
