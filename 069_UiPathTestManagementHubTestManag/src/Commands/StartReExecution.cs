/*
 * Command to re-run a test execution in a project, with an ordering switch that is off by default
 * and re-execution settings keyed by automation id.
 */
using System;
using System.Collections.Generic;
using UiPath.TestManagementHub.Common.Messaging;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class StartReExecution : CommandBase
{
    public Guid TestExecutionId { get; set; }
    public Guid ProjectId { get; set; }
    public bool EnforceExecutionOrder { get; set; } = false;
    public IDictionary<Guid, ReExecution> AutomationIdReExecutions { get; set; }
}
