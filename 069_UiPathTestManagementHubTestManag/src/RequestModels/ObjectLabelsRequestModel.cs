/*
 * Paged, sorted and searchable label query under the JSON keys projectId and objType; the
 * non-nullable ObjectType takes the enum's default when objType is absent.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.PagingSortingSearch;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class ObjectLabelsRequestModel : PagingSortingSearchRequestModel
{
    [JsonProperty("projectId")]
    public Guid? ProjectId { get; set; }

    [JsonProperty("objType")]
    public ObjectType ObjectType { get; set; }
}
