using System;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector.Services
{
    /// <summary>
    /// A Service used to store and manage mappings between qTest test executions and TM test executions
    /// </summary>
    public interface IQtestTestExecutionService
    {
        /// <summary>
        /// Create a test case execution
        /// </summary>
        /// <param name="createTestExecution">A class used to manage test executions create requests</param>
        Task<QtestTestExecutionDto> CreateAsync(CreateTestExecution createTestExecution);

        /// <summary>
        /// Delete a test case execution
        /// </summary>
        /// <param name="connectionId">The id of the qTest connection</param>
        Task DeleteByConnectionIdAsync(Guid connectionId);

        /// <summary>
        /// Delete a test case execution by connection id and test execution id
        /// </summary>
        /// <param name="connectionId">The id of the qTest connection</param>
        /// <param name="tmTestExecutionId">The id of the TM execution sync with qTest connection</param>
        Task DeleteByConnectionIdAndExecutionIdAsync(Guid connectionId, Guid tmTestExecutionId);

        /// <summary>
        /// Get an existing qTest test execution 
        /// </summary>
        /// <param name="connectionId">The id of the qTest connection</param>
        /// <param name="tmTestExecutionId">The id of the TM execution sync with qTest connection</param>
        Task<QtestTestExecutionDto> GetByConnectionIdAndTmTestExecutionIdAsync(Guid connectionId, Guid tmTestExecutionId);
    }
}
