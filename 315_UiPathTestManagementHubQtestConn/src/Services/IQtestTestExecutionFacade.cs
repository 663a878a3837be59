using System.Threading.Tasks;
using UiPath.TestManagementHub.Qtest.Connector.Payloads.Commands;

namespace UiPath.TestManagementHub.Qtest.Connector.Services
{
    /// <summary>
    /// A Facade used a duplex service for centralizing logic about synchronization of Test Executions or Test Case Logs attached to a specific test execution
    /// </summary>
    public interface IQtestTestExecutionFacade
    {
        /// <summary>
        /// Sync a qTest test case log or Manual execution
        /// </summary>
        /// <param name="syncExecution">Represents the command for syncronizing a qTest test case log or manual execution</param>
        Task SynchronizeTestExecutionAsync(SyncQtestTestExecution syncExecution);
    }
}
