using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces
{
    /// <summary>
    /// Method definitions for converting test case files to workflows and vice-versa
    /// </summary>
    public interface ITestCaseConverterService
    {
        /// <summary>
        /// Checks if the selected item can be converted from a test case to a workflow file
        /// </summary>
        /// <param name="projectItem">Test case to be converted</param>
        /// <returns>True if the item can be converted</returns>
        bool CanConvertTestCaseToWorkflow(IProjectItem projectItem);

        /// <summary>
        /// Converts the selected item from a test case to a workflow file
        /// </summary>
        /// <param name="projectItem">Test case to be converted</param>
        Task ConvertTestCaseToWorkflow(IProjectItem projectItem);

        /// <summary>
        /// Checks if the selected items can be converted from test cases to workflow files
        /// </summary>
        /// <param name="projectItems">Test cases to be converted</param>
        /// <returns>True if the items can be converted</returns>
        bool CanConvertTestCasesToWorkflows(IEnumerable<IProjectItem> projectItems);

        /// <summary>
        /// Converts the selected items from test cases to workflow files
        /// </summary>
        /// <param name="projectItems">Test cases to be converted</param>
        Task ConvertTestCasesToWorkflows(IEnumerable<IProjectItem> projectItems);

        /// <summary>
        /// Checks if the selected item can be converted from a workflow file to a test case
        /// </summary>
        /// <param name="projectItem">Workflow to be converted</param>
        /// <returns>True if the item can be converted</returns>
        bool CanConvertWorkflowToTestCase(IProjectItem projectItem);

        /// <summary>
        /// Converts the selected item from a workflow file to a test case
        /// </summary>
        /// <param name="projectItem">Workflow to be converted</param>
        Task ConvertWorkflowToTestcase(IProjectItem projectItem);

        /// <summary>
        /// Checks if the selected items can be converted from workflow files to test cases
        /// </summary>
        /// <param name="projectItems">Workflows to be converted</param>
        /// <returns>True if the items can be converted</returns>
        bool CanConvertWorkflowsToTestCases(IEnumerable<IProjectItem> projectItems);

        /// <summary>
        /// Converts the selected items from workflow files to test cases
        /// </summary>
        /// <param name="projectItems">Workflows to be converted</param>
        Task ConvertWorkflowsToTestCases(IEnumerable<IProjectItem> projectItems);
    }
}
