/*
 * Expandable tree branch with a description, a URL, an expansion state and an ExpandAll switch.
 */
namespace UiPath.Studio.Orchestrator.Common.ViewModels
{
    public interface ITreeNodeViewModel : ITreeItemViewModel
    {
        string Description { get; }

        string Url { get; }

        bool IsExpanded { get; set; }

        void ExpandAll(bool isExpanded);
    }
}
