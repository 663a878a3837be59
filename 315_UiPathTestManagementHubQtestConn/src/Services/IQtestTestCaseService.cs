using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.Qtest.Api.Payloads.DTOs;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector.Services
{
    /// <summary>
    /// A Service used to store and manage mappings between qTest test cases and TM test cases 
    /// </summary>
    public interface IQtestTestCaseService
    {
        /// <summary>
        /// Create or updates a qTest test case
        /// </summary>
        /// <param name="connectionToken">The token of the qTest connection</param>
        /// <param name="testCase">The data of the TestCase</param>
        /// <returns>The qTest Test Case</returns>
        Task<QtestTestCaseDto> CreateOrUpdateQtestTestCaseAsync(string connectionToken, TestCaseDto testCase);

        /// <summary>
        ///  Create a qTest test case base its mapping in TM
        /// </summary>
        /// <param name="connectionToken">The token of the qTest connection</param>
        /// <param name="testCase">The data of the TestCase</param>
        /// <returns>The qTest Test Case</returns>
        Task<QtestTestCaseDto> CreateQtestTestCaseAsync(string connectionToken, TestCaseDto testCase);

        /// <summary>
        /// Delete a qTest test case base its mapping in TM
        /// </summary>
        /// <param name="id">The id of the mapping</param>
        Task DeleteAsync(Guid id);
        
        /// <summary>
        /// Delete a qTest test case base its qTest context
        /// </summary>
        /// <param name="connectionToken">The token of the qTest connection</param>
        /// <param name="qtestProjectId">The id of the qTest project</param>
        /// <param name="qtestTestCaseId">The id of the qTest test case</param>
        Task DeleteQtestTestCaseAsync(string connectionToken, int qtestProjectId, int qtestTestCaseId);

        /// <summary>
        /// Sync a qTest test case base its qTest context
        /// </summary>
        /// <param name="connectionToken">The token of the qTest connection</param>
        /// <param name="qtestProjectId">The id of the qTest project</param>
        /// <param name="qtestTestCaseId">The id of the qTest test case</param>
        Task SyncQtestTestCaseAsync(string connectionToken, int qtestProjectId, int qtestTestCaseId);

        /// <summary>
        /// Updates the TM entity from qTest test case
        /// </summary>
        /// <param name="connectorTestCaseId">The connector id of the qTest test case</param>
        /// <param name="tmTestCaseId">The new TM entity id to be assigned</param>
        Task<QtestTestCaseDto> UpdateTmEntityIdAsync(Guid connectorTestCaseId, Guid tmTestCaseId);

        /// <summary>
        /// Gets a qTest Test Case mapping by its Uipath test case id
        /// </summary>
        /// <param name="tmTestCaseId">The id of the TM test case</param>
        /// <returns>Returns the qTest Test Case from database</returns>
        Task<QtestTestCaseDto> GetQtestTestCaseByTmTestCaseIdAsync(Guid tmTestCaseId);

        /// <summary>
        /// Updates the automated test component from qTest test case
        /// </summary>
        Task<(QtestTestCaseDto TestCase, bool Updated)> UpdateAutomationIdAsync(UpdateAutomationDetails updateAutomationDetails);

        /// <summary>
        /// Gets all qTest test cases mappings by qTest connection id
        /// </summary>
        /// <param name="connectionId">The id of the qTest connection</param>
        /// <returns>Returns the qTest Test Case from database</returns>
        Task<IEnumerable<QtestTestCaseDto>> GetTestCasesByConnectionIdAsync(Guid connectionId);
    }
}
