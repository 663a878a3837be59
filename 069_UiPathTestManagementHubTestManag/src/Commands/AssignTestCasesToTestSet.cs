/*
 * Command assigning test cases to one test set, with both ids bound to camelCase JSON names and an
 * AllowExternalEntity flag.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class AssignTestCasesToTestSet : CommandBase
{
    [JsonProperty("testSetId")]
    public Guid TestSetId { get; set; }

    [JsonProperty("testCaseIds")]
    public Guid[] TestCaseIds { get; set; }

    public bool AllowExternalEntity { get; set; }
}
