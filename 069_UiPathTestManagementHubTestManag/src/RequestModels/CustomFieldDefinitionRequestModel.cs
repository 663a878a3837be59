/*
 * Query-string model for custom field definitions that binds projectid and an optional objecttype
 * on top of the inherited paging, sorting and search.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.PagingSortingSearch;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public sealed class CustomFieldDefinitionRequestModel : PagingSortingSearchRequestModel
{
    [FromQuery(Name = "projectid")]
    public Guid ProjectId { get; set; }

    [FromQuery(Name = "objecttype")]
    public ObjectType? ObjectType { get; set; }

    /// <summary>
    /// Returns the whole model as JSON, including the inherited public paging fields.
    /// </summary>
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
