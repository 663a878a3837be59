/*
 * Reader for a project's mock settings, initialized from a project file path and unloadable. It
 * tells which workflows have mocks and whether a path is a mock, mock folder or mock config file.
 * It also gives mock file paths, mock source paths and settings file paths.
 */
using UiPath.Studio.Plugin.Workflow.Shared.Mocks.Models;
using System.Collections.Generic;

namespace UiPath.Studio.Plugin.Workflow.Shared.Mocks
{
    public interface IMockingSettingsReader
    {
        void InitializeProject(string projectFilePath);
        void Unload();
        IEnumerable<string> GetMocksForWorkflow(string filePath);

        MockInfo GetMockInfoForMock(string filePath);

        bool IsMock(string filePath);

        bool IsMockFolder(string folderPath);

        bool HasMocks(string filePath);

        IEnumerable<string> GetMocksFilePaths(string projectPath);

        /// <summary>The workflows that the loaded project's mocks are made from (paths relative to the project).</summary>
        IEnumerable<string> GetMockSourcesPaths();

        string GetMockSettingsFilePath(string projectPath);

        void ReloadMocksInformation();

        bool IsMockConfigFile(string filePath);
    }
}
