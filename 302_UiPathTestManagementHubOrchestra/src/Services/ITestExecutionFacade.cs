/*
 * Contract that returns the id of a project's test execution within a test set execution during a
 * sync run, creating it when needed.
 */
using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Services.Impl;

namespace UiPath.TestManagementHub.Orchestrator.Services;

public interface ITestExecutionFacade
{
    Task<Guid> GetOrCreateTestExecutionAsync(OrchestratorExecutionSyncContext orchestratorSyncContext, TestSetExecutionDto testSetExecution, Guid projectId);
}
