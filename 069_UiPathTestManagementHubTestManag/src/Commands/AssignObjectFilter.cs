/*
 * Command that assigns a filter of a given type to one object within a project and tenant, with
 * the filter expression kept as raw JSON.
 */
using System;
using Newtonsoft.Json.Linq;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.Enums;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class AssignObjectFilter : CommandBase
{
    public Guid ObjectId { get; set; }
    public ObjectType ObjectType { get; set; }
    public FilterType FilterType { get; set; }
    /// <summary>
    /// Held as an untyped JToken, so any JSON shape passes through without being parsed into a
    /// model.
    /// </summary>
    public JToken FilterExpression { get; set; }
    public Guid ProjectId { get; set; }
    public Guid TenantId { get; set; }
}
