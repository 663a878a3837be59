using System.Collections.Generic;
using System.Threading.Tasks;
using UiPath.Studio.Contracts;
using UiPath.Studio.Plugin.Workflow.Shared.Mocks.Models;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces
{
    /// <summary>
    /// Manages mock files and their link to source workflows.
    /// </summary>
    internal interface IMockingManagementService
    {
        /// <summary>
        /// Determines whether a file has mocks.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>True if the file has mocks, otherwise false.</returns>
        bool HasMocks(string filePath);

        /// <summary>
        /// Determines whether the specified file path is a mock file path.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>True if it is a mock file path, otherwise false.</returns>
        bool IsMock(string filePath);
        
        /// <summary>
        /// Returns the mock's info, including its source workflow path, which may be relative to
        /// the project. Coverage treats null as not a mock.
        /// </summary>
        MockInfo GetMockInfoForMock(string filePath);

        /// <summary>
        /// Asynchronously creates a mock from the given workflow. Mocked file will be applied if it exists.
        /// </summary>
        /// <param name="workflowFilePath">The full file path of the workflow.</param>
        Task<string> CreateMockAsync(string workflowFilePath);

        /// <summary>
        /// Asynchronously removes the existing mocks for the workflow.
        /// </summary>
        /// <param name="filePath">The file path of the workflow.</param>
        /// <returns>Returns empty task.</returns>
        Task RemoveMocksForWorkflow(string filePath);

        /// <summary>
        /// Asynchronously removes the mock.
        /// </summary>
        /// <param name="filePath">The file path of the mock.</param>
        /// <returns>Returns empty task.</returns>
        Task RemoveMock(string filePath);

        /// <summary>
        /// Asynchronously renames the mocked files between workflows.
        /// </summary>
        /// <param name="oldFilePath">The file path of the workflow</param>
        /// <param name="newFilePath">The new file path of the workflow</param>
        /// <param name="renameMocks">A flag indicating if the concrete names of the mocks should be updated</param>
        Task RenameMockedFileAsync(string oldFilePath, string newFilePath, bool renameMocks);

        /// <summary>
        /// Sync all existing mocks of the modified files.
        /// </summary>
        /// <param name="modifiedFiles">Modified files of which the mocks should be updated.</param>
        void UpdateMocks(IReadOnlyCollection<string> modifiedFiles);
    }
}
