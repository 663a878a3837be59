using System.Threading.Tasks;
using UiPath.Studio.ProjectPackager.Publish.Models;

namespace UiPath.Studio.Plugin.Workflow.Publish.Services
{
    /// <summary>
    /// Builds the pages needed for the currently selected add-ins.
    /// </summary>
    internal interface IWizardUiBuilderService
    {
        /// <summary>
        /// Adds wizard pages to the window according to the settings model.
        /// </summary>
        Task PopulateWizard(WorkflowPublishSettingsWindow workflowPublishSettingsWindow, ProjectPublishSettings model);
    }
}
