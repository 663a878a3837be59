/*
 * Command naming, by TestCaseId, the test case whose steps are removed; ToString returns the
 * command as JSON.
 */
using System;
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class DeleteTestStepsByTestCaseId : CommandBase
{
    [JsonProperty]
    public Guid TestCaseId { get; set; }
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
