/*
 * Command naming a test execution to finish by Id, plus an AllowExternalEntity flag that is false
 * when omitted.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class FinishTestExecution : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }
    public bool AllowExternalEntity { get; set; }
}
