using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Qtest.Api;

namespace UiPath.TestManagementHub.Qtest.Connector.Services
{
    /// <summary>
    /// Service for managing webhook of the qTest connector
    /// </summary>
    public interface IQtestWebhookService
    {
        /// <summary>
        /// Register webhook for requirements for the given connection ID
        /// </summary>
        Task RegisterRequirementsWebhookAsync(string connectionToken, Guid connectionId, IQtestApiClient client);

        /// <summary>
        /// Register webhook for test cases for the given connection ID
        /// </summary>
        Task RegisterTestCasesWebhookAsync(string connectionToken, Guid connectionId, IQtestApiClient client);

        /// <summary>
        /// Unregister webhook for requirements for the given connection ID
        /// </summary>
        Task UnregisterRequirementsWebhookAsync(Guid connectionId, IQtestApiClient client);

        /// <summary>
        /// Unregister webhook for test cases for the given connection ID
        /// </summary>
        Task UnregisterTestCasesWebhookAsync(Guid connectionId, IQtestApiClient client);
    }
}
