/*
 * Contract for applying test set deletion and update events to linked test sets, and for syncing
 * the test cases assigned to one linked test set.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Events;

namespace UiPath.TestManagementHub.Orchestrator.Services;

public interface ILinkedTestSetFacade
{
    Task DeleteTestSet(TestSetDeleted testSetDeleted);
    Task UpdateTestSet(TestSetUpdated testSetUpdated);
    Task SynchronizeTestSetAssignedTestCasesAsync(LinkedTestSetDto linkedTestSet, IEnumerable<TestCaseOrchestratorDto> testSetTestCases);
}
