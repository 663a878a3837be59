/*
 * Tree branch whose children are held in an observable collection of T.
 */
using System.Collections.ObjectModel;

namespace UiPath.Studio.Orchestrator.Common.ViewModels
{
    public interface ITreeNodeViewModel<T> : ITreeNodeViewModel
    {
        ObservableCollection<T> Items { get; }
    }
}
