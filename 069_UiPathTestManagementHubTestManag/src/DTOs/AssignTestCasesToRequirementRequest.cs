/*
 * Lists the IDs of test cases to assign to a requirement, serialized under testCaseIds.
 */
using Newtonsoft.Json;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

public class AssignTestCasesToRequirementRequest
{
    [JsonProperty("testCaseIds")]
    public Guid[] TestCaseIds { get; set; }
}
