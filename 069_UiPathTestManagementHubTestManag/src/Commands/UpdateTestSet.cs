/*
 * Entity command updating a test set by id, with an external-entity flag; EnableCoverage stays
 * null unless it is given.
 */
using UiPath.TestManagementHub.Common.Messaging;
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateTestSet : BaseEntityCommand
{
    [JsonProperty]
    public Guid Id { get; set; }
    public bool AllowExternalEntity { get; set; }
    public bool? EnableCoverage { get; set; }
}
