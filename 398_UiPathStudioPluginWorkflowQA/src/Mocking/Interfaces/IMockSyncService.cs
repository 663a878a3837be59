/*
 * Sync operations for mocks, by workflow, workflow set, workflow-mock pair or mock alone, plus
 * availability checks.
 */
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces
{
    internal interface IMockSyncService
    {
        void Sync(string workflow);
        
        void Sync(IReadOnlyCollection<string> workflows);

        void Sync(string workflow, string mock);
        
        bool CanMock();

        bool CanSyncMock(string path);

        void SyncMock(string mock);
    }
}
