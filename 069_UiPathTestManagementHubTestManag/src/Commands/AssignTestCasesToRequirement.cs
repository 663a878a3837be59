/*
 * Command linking one requirement to an array of test cases given by their ids.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class AssignTestCasesToRequirement : CommandBase
{
    public Guid RequirementId { get; set; }
    public Guid[] TestCaseIds { get; set; }
}
