/*
 * Wraps a queue resource as a tree leaf under its parent node, relying entirely on the generic
 * resource view model base.
 */
using UiPath.Studio.Orchestrator.Common.ViewModels;

namespace UiPath.Studio.Orchestrator.Folders.ViewModels
{
    public class QueueResourceViewModel : ResourceViewModel<Models.QueueResource>
    {
        public QueueResourceViewModel(Common.ViewModels.ITreeNodeViewModel parent, Models.QueueResource resource)
            : base(parent, resource)
        {
        }
    }
}
