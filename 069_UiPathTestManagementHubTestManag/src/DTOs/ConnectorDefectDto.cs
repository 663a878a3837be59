/*
 * Pairs a defect ID with an external key and link, plus a flag for whether it is synchronized. Id
 * identifies this record, separately from DefectId.
 */
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class ConnectorDefectDto
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("externalKey")]
    public string ExternalKey { get; set; }

    [JsonProperty("externalLink")]
    public string ExternalLink { get; set; }

    [JsonProperty("defectId")]
    public Guid DefectId { get; set; }

    [JsonProperty("synchronized")]
    public bool Synchronized { get; set; }
}
