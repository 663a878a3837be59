using System;
using System.Threading.Tasks;
using UiPath.Orchestrator.TestAutomation.EntityFramework.Interfaces;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.TestAutomation.DataAccess
{
    /// <summary>
    /// The artifacts of a test set execution are the files persisted under its folder of the
    /// tenant's storage; cleaning up removes that folder.
    /// </summary>
    public class TestSetExecutionStorage : ITestSetExecutionStorage
    {
        private readonly ITestAutomationPersistenceStorage _persistenceStorage;

        public TestSetExecutionStorage(ITestAutomationPersistenceStorage persistenceStorage)
        {
            _persistenceStorage = persistenceStorage;
        }

        public Task CleanupAsync(int tenantId, Guid testSetExecutionKey, IStorageClient client)
            => client.CleanupLocationAsync(new CleanupFilesRequest { Location = _persistenceStorage.CreateFolderStorageLocation(tenantId, testSetExecutionKey) });
    }
}
