/*
 * Holds the fields shared by bulk label add and remove requests: target object IDs, label names,
 * project, and the type of the objects the IDs refer to.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public abstract class BulkLabelsRequestBase
{
    [JsonProperty("objectIds")]
    public IEnumerable<Guid> ObjectIds { get; set; }

    [JsonProperty("labels")]
    public IEnumerable<string> Labels { get; set; }

    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }

    [JsonProperty("objectType")]
    public ObjectType ObjectType { get; set; }
}
