/*
 * Keeps per-project test manager settings in a JSON file at .tmh/config.json under the project
 * directory: a base path, a default project and a map from test case ids to issue keys.
 * InitializeProject must run first, because it loads that file or, if the file is absent, writes
 * fresh defaults. Each setter checks its input, updates the in-memory settings, raises
 * PropertyChanged with a fixed name and then rewrites the whole file. A single lock, shared by all
 * instances, serializes reads and writes of the file.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO.Abstractions;
using UiPath.Studio.Plugin.TestManagement.Settings;
using UiPath.Studio.Plugin.TMH.Settings;
using UiPath.Studio.Contracts;
using UiPath.Shared;
using LocalizationResources = UiPath.Studio.Plugin.TestManagement.LocalizationResources.strings;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.TMH.Services
{
    public class SettingsService : ISettingsService, INotifyPropertyChanged
    {
        private readonly IFileSystem _fileSystem;

        private IWorkflowProjectModel _project;
        private TestManagerSettings _settings;

        /// <summary>
        /// Static, so file access is serialized across every SettingsService instance, not just
        /// this one.
        /// </summary>
        private static readonly object _lock = new object();

        public SettingsService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        #region Properties
        public event PropertyChangedEventHandler PropertyChanged;

        public string TestManagerBasePath => _settings?.TestManagerBasePath;

        public TestManagerProject DefaultProject => _settings?.DefaultProject;

        /// <summary>
        /// These are the names raised in PropertyChanged. The issue-key and default-project names
        /// are literals with no matching property.
        /// </summary>
        public string NameOfReadConfig => nameof(ReadConfig);

        public string NameOfTestManagerBasePath => nameof(TestManagerBasePath);

        public string NameOfTestManagerIssueKey => "TestManagerIssueKey";

        public string NameOfTestManagerDefaultProject => "TestManagerDefaultProject";

        /// <summary>
        /// Only valid after InitializeProject has run with a non-null project, because _project is
        /// dereferenced without a check.
        /// </summary>
        private string SettingsDirectoryPath => _fileSystem.Path.Combine(_project.Directory, ".tmh");

        private string SettingsFilePath => _fileSystem.Path.Combine(SettingsDirectoryPath, "config.json");
        #endregion Properties

        public void InitializeProject(IWorkflowProjectModel project)
        {
            // Previous state is discarded first. Passing null leaves no project and no settings,
            // so the setters that check _settings throw until another project is initialised.
            ResetProject();
            _project = project;
            if (_project != null)
            {
                try
                {
                    ReadConfig();
                }
                catch (System.IO.FileNotFoundException)
                {
                    // Only a missing file is recovered here: defaults are created and written, so
                    // the directory and file exist afterwards. Any other read or parse failure
                    // propagates and leaves _settings null.
                    _settings = new TestManagerSettings();
                    WriteConfig();
                }
            }
        }

        /// <summary>
        /// Removing a key that was never set is an error, not a no-op. The change is announced
        /// before it is persisted, so listeners see it even if the write then throws.
        /// </summary>
        public void ResetTestManagerIssueKey(Guid forTestcaseId)
        {
            if (!_settings.IssueKeyTestcaseValues.ContainsKey(forTestcaseId))
            {
                var message = $"{nameof(ResetTestManagerIssueKey)}: " + string.Format(LocalizationResources.Error_TestCaseNotSetForTestManagerIssue, forTestcaseId);
                Trace.TraceError(message);
                throw new RecoverableException(message);
            }

            _settings.IssueKeyTestcaseValues.Remove(forTestcaseId);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameOfTestManagerIssueKey));
            WriteConfig();
        }

        public void ResetProject()
        {
            _project = null;
            _settings = null;
        }

        public void SetTestManagerBasePath(string testManagerBasePath)
        {
            if (_settings == null)
            {
                var message = $"{nameof(TestManagerBasePath)}: " + LocalizationResources.Error_NoProjectOpened;
                Trace.TraceError(message);
                throw new RecoverableException(message);
            }

            // Ordinal comparison. Setting the same value again, including null over null, neither
            // raises the event nor rewrites the file.
            if (!string.Equals(_settings.TestManagerBasePath, testManagerBasePath))
            {
                _settings.TestManagerBasePath = testManagerBasePath;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameOfTestManagerBasePath));
                WriteConfig();
            }
        }

        public void SetDefaultProject(TestManagerProject defaultProject)
        {
            if (_settings == null)
            {
                var message = $"{nameof(DefaultProject)}: " + LocalizationResources.Error_NoProjectOpened;
                Trace.TraceError(message);
                throw new RecoverableException(message);
            }

            // Compared with the default equality comparer for TestManagerProject. Only a change by
            // that comparison raises the event and rewrites the file.
            if (!EqualityComparer<TestManagerProject>.Default.Equals(_settings.DefaultProject, defaultProject))
            {
                _settings.DefaultProject = defaultProject;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameOfTestManagerDefaultProject));
                WriteConfig();
            }
        }

        /// <summary>
        /// Each test case holds at most one issue key. Assigning a second key without calling
        /// ResetTestManagerIssueKey first throws a RecoverableException.
        /// </summary>
        public void SetTestManagerIssueKey(Guid forTestcaseId, string testManagerIssueKey)
        {
            if (_settings.IssueKeyTestcaseValues.ContainsKey(forTestcaseId))
            {
                var message = $"{nameof(SetTestManagerIssueKey)}: " + string.Format(LocalizationResources.Error_TestCaseAlreadySetForTestManagerIssue, forTestcaseId);
                Trace.TraceError(message);
                throw new RecoverableException(message);
            }

            _settings.IssueKeyTestcaseValues.Add(forTestcaseId, testManagerIssueKey);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameOfTestManagerIssueKey));
            WriteConfig();
        }

        public bool TryGetTestManagerIssueKey(Guid fromTestcaseId, out string testManagerIssueKey)
        {
            testManagerIssueKey = null;
            // Returns false with a null key both when no project is loaded and when the test case
            // has no key.
            return _settings?.IssueKeyTestcaseValues.TryGetValue(fromTestcaseId, out testManagerIssueKey) ?? false;
        }

        private void EnsureCreateDirectory(string directoryName)
        {
            var directoryInfo = _fileSystem.DirectoryInfo.FromDirectoryName(directoryName);

            if (!directoryInfo.Exists)
            {
                directoryInfo.Create();
                // Refresh updates the cached Exists state of directoryInfo after the directory is
                // created.
                directoryInfo.Refresh();
            }
        }

        private void ReadConfig()
        {
            lock (_lock)
            {
                // Cleared before reading, so a failed read or parse never leaves the previous
                // project's settings in place.
                _settings = null;
                if (!_fileSystem.File.Exists(SettingsFilePath))
                {
                    throw new System.IO.FileNotFoundException(LocalizationResources.Error_FileNotFound, SettingsFilePath);
                }

                try
                {
                    var jsonSettingsString = _fileSystem.File.ReadAllText(SettingsFilePath);
                    _settings = JsonProjectParser.DeserializeObject<TestManagerSettings>(jsonSettingsString);
                    // Raised only after a successful parse.
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(NameOfReadConfig));
                }
                catch (Exception e)
                {
                    // Errors are traced and rethrown unchanged, so InitializeProject can still
                    // tell a missing file from any other failure.
                    Trace.TraceError($"{nameof(ReadConfig)}: {e}");
                    throw;
                }
            }
        }

        private void WriteConfig()
        {
            lock (_lock)
            {
                try
                {
                    // The .tmh directory is created on demand, so the first write for a new
                    // project succeeds. The file is then overwritten as a whole with the
                    // serialized settings.
                    EnsureCreateDirectory(SettingsDirectoryPath);
                    var jsonSettingsString = JsonProjectParser.SerializeObject(_settings);
                    _fileSystem.File.WriteAllText(SettingsFilePath, jsonSettingsString);
                }
                catch (Exception e)
                {
                    Trace.TraceError($"{nameof(WriteConfig)}: {e}");
                    throw;
                }
            }
        }
    }
}
