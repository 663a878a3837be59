/*
 * Query model for custom field values that binds objectid with the inherited paging, sorting and
 * search; ToString returns the model serialized as JSON.
 */
using System;
using Microsoft.AspNetCore.Mvc;
using UiPath.TestManagementHub.Common.PagingSortingSearch;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class CustomFieldValueRequestModel : PagingSortingSearchRequestModel
{
    [FromQuery(Name = "objectid")]
    public Guid ObjectId { get; set; }

    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
