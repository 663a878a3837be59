using System;
using System.ComponentModel;
using UiPath.Studio.Plugin.TestManagement.Settings;
using UiPath.Studio.Plugin.Workflow.Shared.Services.Interfaces;

namespace UiPath.Studio.Plugin.TMH.Services
{
    /// <summary>
    /// Interface for the service that provides and contains configuration
    /// information for the UiPath.TestManagement.Studio.TM plug-in.
    /// </summary>
    public interface ISettingsService : INotifyPropertyChanged
    {
        /// <summary>
        ///  Gets path to the TestManager
        /// </summary>
        string TestManagerBasePath { get; }     

        /// <summary>
        /// Gets the default test manager project for uploading tests
        /// </summary>
        TestManagerProject DefaultProject { get; }

        /// <summary>
        /// Settings name for reading the configuration.
        /// </summary>
        string NameOfReadConfig { get; }

        /// <summary>
        /// Settings name for <see cref="TestManagerBasePath"/>
        /// </summary>
        string NameOfTestManagerBasePath { get; }


        /// <summary>
        /// Settings name for the test manager issue key
        /// </summary>
        /// <remarks>
        /// This should only be used for testing or setting the default value
        /// </remarks>
        string NameOfTestManagerIssueKey { get; }

        /// <summary>
        /// Settings name for &lt;see cref="DefaultProject"/&gt;.
        /// </summary>
        string NameOfTestManagerDefaultProject { get; }

        /// <summary>
        /// Loads the settings stored for the given project.
        /// </summary>
        void InitializeProject(IWorkflowProjectModel project);

        /// <summary>
        /// Removes the issue key stored for the given test case.
        /// </summary>
        void ResetTestManagerIssueKey(Guid forTestcaseId);

        void ResetProject();

        /// <summary>
        /// Sets the base path to be used when locating the test manager .exe.
        /// </summary>
        void SetTestManagerBasePath(string testManagerBasePath);

        /// <summary>
        /// Sets the default project path for the selected test case project.
        /// </summary>
        void SetDefaultProject(TestManagerProject defaultProject);

        /// <summary>
        /// Links the test case to an issue key in the test manager.
        /// </summary>
        void SetTestManagerIssueKey(Guid forTestcaseId, string testManagerIssueKey);

        /// <summary>
        /// Returns false when the test case has no stored issue key.
        /// </summary>
        bool TryGetTestManagerIssueKey(Guid fromTestcaseId, out string testManagerIssueKey);

    }
}
