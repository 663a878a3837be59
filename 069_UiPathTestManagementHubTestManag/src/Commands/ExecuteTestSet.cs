/*
 * Command naming a test set to execute by Id, with ExecutionType starting as Manual when not
 * given.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Enums;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class ExecuteTestSet : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public ExecutionType ExecutionType { get; set; } = ExecutionType.Manual;
}
