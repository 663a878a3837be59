/*
 * Entity command updating a project by id; both flags start true, so JSON that omits them leaves
 * authorization and activity on.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateProject : BaseEntityCommand
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty("isAuthorizationEnabled")]
    public bool IsAuthorizationEnabled { get; set; } = true;

    [JsonProperty("isActive")]
    public bool IsActive { get; set; } = true;
}
