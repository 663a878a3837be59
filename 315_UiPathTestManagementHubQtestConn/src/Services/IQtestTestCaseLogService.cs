using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector.Services
{
    /// <summary>
    /// A Service used to store and manage mappings between qTest test case logs and TM test case logs 
    /// </summary>
    public interface IQtestTestCaseLogService
    {
        /// <summary>
        /// Create the logs for a test case
        /// </summary>
        /// <param name="createTestCaseLog">Represents the qTest Test Case Log to be created by the connector</param>
        Task<QtestTestCaseLogDto> CreateAsync(CreateTestCaseLog createTestCaseLog);

        /// <summary>
        /// Delete test case logs mapping for a particular connection
        /// </summary>
        /// <param name="connectionId">The id of the qTest connection</param>
        Task DeleteByConnectionIdAsync(Guid connectionId);

        /// <summary>
        /// Delete test case logs mapping for a particular connection and test execution id
        /// </summary>
        /// <param name="connectionId">The id of the qTest connection</param>
        /// <param name="tmTestExecutionId">The id of the TM execution sync with qTest connection</param>
        Task DeleteByConnectionIdAndExecutionIdAsync(Guid connectionId, Guid tmTestExecutionId);

        /// <summary>
        /// Get all test case logs mapping by qTest connection id and TM test execution id 
        /// </summary>
        /// <param name="connectionId">The id of the qTest connection</param>
        /// <param name="tmTestExecutionId">The id of the TM execution sync with qTest connection</param>
        Task<IEnumerable<QtestTestCaseLogDto>> GetAllByConnectionIdAndTmTestExecutionIdAsync(Guid connectionId, Guid tmTestExecutionId);
    }
}
