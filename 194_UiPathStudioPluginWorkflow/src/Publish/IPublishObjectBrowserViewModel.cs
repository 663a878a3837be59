/*
 * Publish page that lists application view models in an observable collection.
 */
using System.Collections.ObjectModel;

namespace UiPath.Studio.Plugin.Workflow.Publish
{
    internal interface IPublishObjectBrowserViewModel : IBasePublishWizardPageViewModel
    {
        ObservableCollection<ApplicationViewModel> Applications { get; }
    }
}
