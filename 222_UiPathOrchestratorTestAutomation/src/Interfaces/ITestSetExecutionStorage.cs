using System;
using System.Threading.Tasks;
using UiPath.Storage.Client;

namespace UiPath.Orchestrator.TestAutomation.EntityFramework.Interfaces
{
    /// <summary>
    /// The stored artifacts of test set executions.
    /// </summary>
    public interface ITestSetExecutionStorage
    {
        /// <summary>
        /// Removes what a test set execution of the tenant left in storage, through the given
        /// client.
        /// </summary>
        Task CleanupAsync(int tenantId, Guid testSetExecutionKey, IStorageClient client);
    }
}
