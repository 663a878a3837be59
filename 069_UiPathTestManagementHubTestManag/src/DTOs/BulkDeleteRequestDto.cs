/*
 * Lists the IDs to delete, under the capitalized JSON key Ids.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class BulkDeleteRequestDto
{
    [JsonProperty("Ids")]
    public Guid[] Ids { get; set; }
}
