/*
 * Unpaged request body carrying a list of label strings and a ProjectId under the keys labels and
 * projectId.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class SearchObjectByLabelsRequestModel
{
    [JsonProperty("labels")]
    public IList<string> Labels { get; set; }

    [JsonProperty("projectId")]
    public Guid ProjectId { get; set; }
}
