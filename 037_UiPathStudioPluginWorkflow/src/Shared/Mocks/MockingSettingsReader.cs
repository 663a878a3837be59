/*
 * Loads a project's mock configuration from Mocks/mock_config.json under the project directory and
 * answers which files are mocks, which source workflows they belong to and whether a folder lies
 * in the mocks area. InitializeProject must run first: it clears any earlier state, stores the
 * directory and reads the file, falling back to an empty mock list when the file is absent or
 * unreadable. Before that, the queries on _settings return empty lists, null or false. Paths
 * passed to the queries are turned into project-relative paths before they are compared with the
 * stored ones. ReloadMocksInformation re-reads the file for the directory already stored.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.IO.Abstractions;
using UiPath.Project;
using UiPath.Shared;
using UiPath.Studio.Plugin.Workflow.Shared.Mocks.Models;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Workflow.Shared.Mocks
{
    public class MockingSettingsReader : IMockingSettingsReader
    {
        private readonly IFileSystem _fileSystem;
        protected string _projectDirectory;
        protected MockingSettings _settings;

        /// <summary>
        /// Follows _projectDirectory, so it changes whenever InitializeProject or Unload changes
        /// that field.
        /// </summary>
        protected string MockSettingsDirectory => GetMockSettingsDirectory(_projectDirectory);

        protected string GetMockSettingsDirectory(string projectPath)
        {
            return _fileSystem.Path.Combine(projectPath, "Mocks");
        }

        protected string MockSettingsFilePath => GetMockSettingsFilePath(_projectDirectory);

        public string GetMockSettingsFilePath(string projectPath)
        {
            return _fileSystem.Path.Combine(GetMockSettingsDirectory(projectPath), "mock_config.json");
        }

        public MockingSettingsReader(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Reinitializes the reader for the given project on every call, which replaces whatever
        /// project was loaded before.
        /// </summary>
        public IEnumerable<string> GetMocksFilePaths(string projectPath)
        {
            InitializeProject(projectPath);
            return _settings?.MockedWorkflows?.Select(m => m.MockFilePath) ?? Enumerable.Empty<string>();
        }

        public IEnumerable<string> GetMockSourcesPaths()
        {
            // Several mocks can share one source workflow, and Distinct ignores case, so
            // "Flow.xaml" and "flow.xaml" are returned once.
            return _settings?.MockedWorkflows?.Select(m => m.SourceWorkflowPath).Distinct(StringComparer.OrdinalIgnoreCase) ?? Enumerable.Empty<string>();
        }

        public void InitializeProject(string projectFilePath)
        {
            // Clearing first means a failed read cannot leave the settings of the previous project
            // in place.
            Unload();

            // This value is used as the directory that "Mocks" is combined with.
            _projectDirectory = projectFilePath;
            if (!ReadSettings())
            {
                _settings = new MockingSettings()
                {
                    MockedWorkflows = new List<MockInfo>()
                };
            }
        }

        public void Unload()
        {
            _projectDirectory = null;
            _settings = null;
        }

        public IEnumerable<MockInfo> GetMockInfoForWorkflow(string filePath)
        {
            List<MockInfo> mocks = new List<MockInfo>();

            // The relative form of the requested path is compared with each stored source path, so
            // callers may pass either a full path inside the project or a relative one.
            var mocksForWorkflow = _settings?.MockedWorkflows?.Where(m => m.SourceWorkflowPath.IsPathEqual(GetRelativePath(filePath)));
            if (mocksForWorkflow != null && mocksForWorkflow.Any())
            {
                mocks.AddRange(mocksForWorkflow);
            }

            return mocks;
        }

        public IEnumerable<string> GetMocksForWorkflow(string filePath)
        {
            return GetMockInfoForWorkflow(GetRelativePath(filePath)).Select(m => m.MockFilePath);
        }

        public MockInfo GetMockInfoForMock(string filePath)
        {
            return _settings?.MockedWorkflows?.FirstOrDefault(w => w.MockFilePath.IsPathEqual(GetRelativePath(filePath)));
        }

        public bool IsMock(string filePath)
        {
            return _settings?.MockedWorkflows?.FirstOrDefault(m => m.MockFilePath.IsPathEqual(GetRelativePath(filePath))) != null;
        }

        public bool IsMockFolder(string folderPath)
        {
            // The folder must exist on disk and be either the Mocks folder itself or any folder
            // beneath it.
            return _fileSystem.Directory.Exists(folderPath)
                && (MockSettingsDirectory.IsPathEqual(folderPath) || MockSettingsDirectory.IsPathBaseOf(folderPath));
        }

        public bool HasMocks(string filePath)
        {
            return GetMockInfoForWorkflow(GetRelativePath(filePath)).Any();
        }

        /// <summary>
        /// Unlike InitializeProject, this keeps the previously loaded settings when the file is
        /// missing or fails to parse, because ReadSettings only assigns on success.
        /// </summary>
        public void ReloadMocksInformation()
        {
            ReadSettings();
        }

        public bool IsMockConfigFile(string filePath)
        {
            return filePath.IsPathEqual(MockSettingsFilePath);
        }

        /// <summary>
        /// Returns an empty string for null or empty input, and returns paths outside the project
        /// directory unchanged, so only paths under the project get shortened.
        /// </summary>
        protected string GetRelativePath(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return string.Empty;
            }

            var relativeFilePath = filePath;
            if (_projectDirectory.IsPathBaseOf(filePath))
            {
                relativeFilePath = filePath.GetPathRelativeTo(_projectDirectory);
            }

            return relativeFilePath;
        }

        /// <summary>
        /// Returns false when the file is absent or when reading or deserializing throws; the
        /// exception is traced and not rethrown, so callers only see the boolean.
        /// </summary>
        private bool ReadSettings()
        {
            Trace.WriteLine("Read settings from " + MockSettingsFilePath);

            if (!_fileSystem.File.Exists(MockSettingsFilePath))
            {
                return false;
            }

            try
            {
                var json = _fileSystem.File.ReadAllText(MockSettingsFilePath);
                _settings = json.DeserializeObject<MockingSettings>();
                return true;
            }
            catch (Exception e)
            {
                e.Trace();
                return false;
            }
        }
    }
}
