/*
 * Tree leaf for an Orchestrator queue. It adds nothing to ResourceViewModel, and its type is what
 * lets drag-and-drop tag it with the queue key.
 */
using UiPath.Studio.Orchestrator.Common.Models;
using UiPath.Studio.Orchestrator.Desktop.Common.ViewModels;
using UiPath.Studio.Orchestrator.Folders.Models;

namespace UiPath.Studio.Orchestrator.Desktop.Folders.ViewModels
{
    public sealed class QueueResourceViewModel : ResourceViewModel<QueueResource>
    {
        public QueueResourceViewModel(ITreeNodeViewModel parent, QueueResource resource)
            : base(parent, resource)
        {
        }
    }
}
