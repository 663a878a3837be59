/*
 * Command naming the test case to delete by Id; ToString serializes the command to JSON.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class DeleteTestCase : CommandBase
{
    [JsonProperty]
    public Guid Id { get; set; }
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
