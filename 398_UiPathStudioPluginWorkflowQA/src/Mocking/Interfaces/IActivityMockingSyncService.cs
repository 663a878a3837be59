/*
 * Keeps mocks in step with a workflow, one mock or all of them, and tells whether a path is a
 * mock.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces
{
    public interface IActivityMockingSyncService : IMockingService
    {
        void SyncAllMocksForWorkflow(string workflowPath, IEnumerable<string> mockPaths);
        void SyncMockWithWorkflow(string workflowPath, string mockPath);
        bool IsMock(string filePath);
    }
}
