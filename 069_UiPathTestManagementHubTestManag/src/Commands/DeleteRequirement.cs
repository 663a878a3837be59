/*
 * Command naming a requirement to delete by Id; ToString returns the command serialized as JSON.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class DeleteRequirement : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
