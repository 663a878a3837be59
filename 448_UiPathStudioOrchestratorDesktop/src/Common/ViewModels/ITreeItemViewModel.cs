/*
 * Defines the resources tree model. Every item has a parent node, a name and search state that can
 * be matched and reset. Leaves add details and a description. Nodes add a URL, expansion control
 * and, in the generic form, an observable child collection.
 */
using System;

namespace UiPath.Studio.Orchestrator.Desktop.Common.ViewModels
{
    public interface ITreeItemViewModel
    {
        ITreeNodeViewModel Parent { get; }
        string Name { get; }
        string SearchedText { get; }

        void ResetSearch();
        bool Matches(Predicate<string> accept, string searchedText);
    }

    public interface ITreeLeafViewModel : ITreeItemViewModel
    {
        string Details { get; }
        string Description { get; }
    }

    public interface ITreeNodeViewModel : ITreeItemViewModel
    {
        string Description { get; }
        string Url { get; }
        bool IsExpanded { get; set; }

        void ExpandAll(bool isExpanded);
    }

    public interface ITreeNodeViewModel<T> : ITreeNodeViewModel
    {
        System.Collections.ObjectModel.ObservableCollection<T> Items { get; }
    }
}
