/*
 * Command linking a test case to an automation by name and id; every member is virtual, so a
 * subclass can change how each one is serialized.
 */
using UiPath.TestManagementHub.Common.Messaging;
using System;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class UpdateTestCaseAutomation : CommandBase
{
     public virtual Guid? AutomationId { get; set; }
     public virtual string AutomationTestCaseName { get; set; } 
     public virtual string AutomationProjectName { get; set; }
     public virtual Guid TestCaseId { get; set; }
}
