/*
 * Wraps a list of object ids under the JSON key "objectIds".
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Attachment.Abstractions.DTOs;

public class ObjectIdsDto
{
    [JsonProperty("objectIds")]
    public IEnumerable<Guid> ObjectIds { get; set; }
}
