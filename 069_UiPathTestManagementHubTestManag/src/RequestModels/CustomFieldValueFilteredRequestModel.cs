/*
 * Paged, sorted and searchable filter with an optional ObjectId, ProjectId and ObjectType; it has
 * no binding attributes, so its properties bind by their own names.
 */
using System;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.PagingSortingSearch;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.RequestModels;

public class CustomFieldValueFilteredRequestModel : PagingSortingSearchRequestModel
{
    public Guid? ObjectId { get; set; }

    public Guid? ProjectId { get; set; }

    public ObjectType? ObjectType { get; set; }
}
