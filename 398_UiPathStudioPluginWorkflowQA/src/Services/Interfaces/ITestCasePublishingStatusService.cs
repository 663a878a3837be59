using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Studio.Contracts;

namespace UiPath.Studio.Plugin.Workflow.QA.Services.Interfaces
{
    /// <summary>
    /// Updates or retrieves the testcase editing status metadata
    /// </summary>
    public interface ITestCasePublishingStatusService
    {
        /// <summary>
        /// Checks if there are any selected testcases that can have their status changed
        /// </summary>
        bool CanChangeTestCaseStatus();

        /// <summary>
        /// Checks if the given testcases can have their status changed
        /// </summary>
        /// <param name="projectItems">Testcases to be analyzed</param>
        /// <param name="newStatus">The new status that is meant to be given to the testcase</param>
        bool CanChangeTestCaseStatus(IEnumerable<IProjectItem> projectItems, EditingStatus newStatus);

        /// <summary>
        /// Changes the status of the given testcases
        /// </summary>
        /// <param name="projectItems">Testcases with their statuses to be updated</param>
        /// <param name="newStatus">The new status that is meant to be given to the testcase</param>
        Task ChangeTestCaseStatus(IEnumerable<IProjectItem> projectItems, EditingStatus newStatus);

        /// <summary>
        /// Changes the status of a single testcase
        /// </summary>
        /// <param name="projectItem">Test case to be updated</param>
        /// <param name="newStatus">The new status that is meant to be given to the testcase</param>
        Task ChangeTestCaseStatus(IProjectItem projectItem, EditingStatus newStatus);
    }
}
