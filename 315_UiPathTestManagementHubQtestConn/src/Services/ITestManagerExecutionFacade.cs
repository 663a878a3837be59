using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.TestManagementHub.TestManagement.Abstractions.DTOs;

namespace UiPath.TestManagementHub.Qtest.Connector.Services
{
    /// <summary>
    /// A Facade used a duplex service for centralizing logic about synchronization of UiPath Test Executions or Test Case Logs attached to a specific test execution
    /// The service will query TestManager according to request or connection credentials     
    /// </summary>
    public interface ITestManagerExecutionFacade
    {
        /// <summary>
        /// Query the TestManager and use connection Secret Name as authentication 
        /// </summary>
        /// <param name="testExecutionId">The id of the UiPath test execution</param>
        Task<TestExecutionDto> GetTestExecutionByIdAsync(Guid testExecutionId);

        /// <summary>
        /// Query the TestManager and use connection Secret Name as authentication. Skips headers processing 
        /// </summary>
        /// <param name="testExecutionId">The id of the UiPath test execution</param>
        /// <param name="testCaseIds">The UiPath test case ids</param>
        Task<IEnumerable<TestCaseLogDto>> GetTestCaseLogsInTestExecutionForTestCasesAsync(Guid testExecutionId, IEnumerable<Guid> testCaseIds);
    }
}
