/*
 * Entity command adding the connector id to the fields that BaseEntityCommand carries.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateConnector : BaseEntityCommand
{
    [JsonProperty]
    public Guid Id { get; set; }
}
