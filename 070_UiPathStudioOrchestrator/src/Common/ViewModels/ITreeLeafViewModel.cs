/*
 * Leaf tree entry that adds details and description text.
 */
namespace UiPath.Studio.Orchestrator.Common.ViewModels
{
    public interface ITreeLeafViewModel : ITreeItemViewModel
    {
        string Details { get; }

        string Description { get; }
    }
}
