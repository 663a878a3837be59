/*
 * Common contract for publish wizard pages: asynchronous initialization, validity and save checks,
 * clearing history and saving, all against a shared publish context.
 */
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.Wizards;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    internal interface IBasePublishWizardPageViewModel : IWizardPageModel
    {
        Task InitializeAsync();

        bool IsLibraryProjectType { get; }

        bool IsValid { get; }

        IPublishContext PublishContext { get; }

        bool CanSave();

        void ClearHistory();

        void Save();
    }
}
