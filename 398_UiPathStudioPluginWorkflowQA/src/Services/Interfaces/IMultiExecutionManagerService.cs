using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.Analytics;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Plugin.Workflow.Shared.Project.ProjectItems;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces
{
    /// <summary>
    /// Defines the method for executing test cases sequentially.
    /// </summary>
    public interface IMultiExecutionManagerService
    {
        /// <summary>
        /// Executes each of the provided test cases sequentially.
        /// </summary>
        /// <param name="command">The execution command.</param>
        /// <param name="items">The test cases to execute. Cannot be null.</param>
        /// <returns>A task.</returns>
        Task LoadAndExecuteTestCases(ExecutionCommand command, IEnumerable<TestCaseFileProjectItem> items);

        /// <summary>
        /// Determines whether each of the provided test cases can be executed sequentially.
        /// Arguments within those test cases should be the same.
        /// </summary>
        /// <param name="command">The execution command.</param>
        /// <param name="items">The test cases to execute. Cannot be null.</param>
        /// <returns>True if each of the provided test cases can be executed sequentially.</returns>
        bool CanLoadAndExecuteTestCases(ExecutionCommand command, IEnumerable<TestCaseFileProjectItem> items);

        /// <summary>
        /// Executes a test case for each input arguments set resulted from current active data variation source.
        /// </summary>
        /// <param name="command">The execution command.</param>
        /// <param name="testCase">The test case to execute.</param>
        /// <param name="inputArgumentsList">The input arguments of the active data variation source.</param>
        /// <returns>A task.</returns>
        Task ExecuteTestCaseWithDataVariation(ExecutionCommand command, IDocument testCase, IEnumerable<IDictionary<string, object>> inputArgumentsList);

        /// <summary>
        /// Determines whether a test case can be executed for each input arguments set resulted from current active data variation source.
        /// </summary>
        /// <param name="command">The execution command.</param>
        /// <param name="testCase">The test case to execute.</param>
        /// <returns>True if the test case can be executed with data variation.</returns>
        bool CanExecuteTestCaseWithDataVariation(ExecutionCommand command, IDocument testCase);
        
        /// <summary>
        /// Gets a value indicating whether this service is available for use.
        /// </summary>
        bool IsAvailable { get; }
    }
}
