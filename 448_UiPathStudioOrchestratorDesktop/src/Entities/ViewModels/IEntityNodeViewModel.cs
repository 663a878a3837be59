using UiPath.Studio.Orchestrator.Desktop.Common.ViewModels;

namespace UiPath.Studio.Orchestrator.Desktop.Entities.ViewModels
{
    /// <summary>
    /// A node of one entity of the store, whose children are its fields.
    /// </summary>
    public interface IEntityNodeViewModel : ITreeNodeViewModel
    {
    }
}
