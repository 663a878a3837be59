/*
 * Contract for the publish wizard page that exposes the applications shown for selection and
 * publishing.
 */
using System.Collections.ObjectModel;

namespace UiPath.Studio.Plugin.ProjectPackager.Publish.ViewModels.ObjectBrowser
{
    internal interface IPublishObjectBrowserViewModel : IBasePublishWizardPageViewModel
    {
        ObservableCollection<ApplicationViewModel> Applications { get; }
    }
}
