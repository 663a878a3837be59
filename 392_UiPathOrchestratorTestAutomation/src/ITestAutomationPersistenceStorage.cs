/*
 * Contract for reaching a tenant's test automation persistence storage: get the tenant's storage
 * client, and build locations for one persisted file or for a test set execution's folder.
 */
using System;
using System.Threading.Tasks;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.TestAutomation.DataAccess
{
    public interface ITestAutomationPersistenceStorage
    {
        Task<IStorageClient> CreateClientAsync(int tenantId);

        StorageLocation CreateFileStorageLocation(int tenantId, Guid testSetExecutionKey, Guid persistenceInstanceId);

        StorageLocation CreateFolderStorageLocation(int tenantId, Guid testSetExecutionKey);
    }
}
