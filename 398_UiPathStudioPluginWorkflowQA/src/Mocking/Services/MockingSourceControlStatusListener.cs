/*
 * Reacts to source control status changes by asking the mocking management service to update mocks
 * for the affected paths. It does this only while a Rebase or Switch operation is updating files.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Services
{
    internal class MockingSourceControlStatusListener : IMockingSourceControlStatusListener
    {
        private readonly IMockingManagementService _mockingManagementService;

        public MockingSourceControlStatusListener(IMockingManagementService mockingManagementService)
        {
            _mockingManagementService = mockingManagementService;
        }

        public Task HandleStatusUpdating(IReadOnlyCollection<string> paths,
            OperationType operationType)
        {
            // A null or empty path set returns a completed task at once.
            if (paths is null || !paths.Any())
            {
                return Task.CompletedTask;
            }

            // Other operation types are ignored, so their file changes do not trigger mock
            // updates.
            if (operationType == OperationType.Rebase || operationType == OperationType.Switch)
            {
                _mockingManagementService.UpdateMocks(paths);
            }

            return Task.CompletedTask;
        }

        public Task HandleStatusUpdated(IReadOnlyCollection<string> paths,
            OperationType operationType)
        {
            // Nothing is done once the update has finished; all work happens in
            // HandleStatusUpdating.
            return Task.CompletedTask;
        }
    }
}
