/*
 * Command naming a test execution to start by id, plus a flag allowing external entities.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class StartTestExecution : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }
    public bool AllowExternalEntity { get; set; }
}
