/*
 * Entity command updating a requirement by id, with a flag allowing external entities.
 */
using UiPath.TestManagementHub.Common.Messaging;
using System;
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateRequirement : BaseEntityCommand
{
    public Guid Id { get; set; }
    public bool AllowExternalEntity { get; set; }
}
