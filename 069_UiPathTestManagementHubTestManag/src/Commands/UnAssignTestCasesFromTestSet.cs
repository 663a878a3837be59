/*
 * Command listing test case ids to unassign from one test set; JsonProperty fixes the camelCase
 * JSON keys.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UnAssignTestCasesFromTestSet : CommandBase
{
    [JsonProperty("testSetId")]
    public Guid TestSetId { get; set; }

    [JsonProperty("testCaseIds")]
    public Guid[] TestCaseIds { get; set; }

    public bool AllowExternalEntity { get; set; }
}
