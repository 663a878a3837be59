using System.Threading.Tasks;
using UiPath.Studio.Plugin.Workflow.Shared.Mocks;

namespace UiPath.Studio.Plugin.Workflow.QA.Mocking.Interfaces
{
    /// <summary>
    /// Stores the mock settings and keeps them current as mock files are created, removed or
    /// renamed.
    /// </summary>
    internal interface IMockingSettingsService : IMockingSettingsReader
    {
        /// <summary>
        /// Handles the mock *file* created event.
        /// </summary>
        /// <param name="originalFilePath">Original workflow FilePath for mock</param>
        /// <param name="mockFilePath">New mock FilePath</param>
        Task OnMockCreated(string originalFilePath, string mockFilePath);

        /// <summary>
        /// Handles the mock *file* removed event.
        /// </summary>
        /// <param name="filePath">Removed mock FilePath</param>
        Task OnMockRemoved(string filePath);

        /// <summary>
        /// Handles the mocked workflow file renamed event.
        /// </summary>
        /// <param name="oldFilePath">Old FilePath</param>
        /// <param name="newFilePath">New FilePath</param>
        Task OnMockedFileRenamed(string oldFilePath, string newFilePath);

        /// <summary>
        /// Handles the mock renamed event.
        /// </summary>
        /// <param name="oldMockPath">Old FilePath</param>
        /// <param name="newMockPath">New FilePath</param>
        Task OnMockRenamed(string oldMockPath, string newMockPath);

    }
}
