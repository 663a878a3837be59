/*
 * Contract shared by tree entries: parent node, display name, search state and a predicate-based
 * match test.
 */
using System;

namespace UiPath.Studio.Orchestrator.Common.ViewModels
{
    public interface ITreeItemViewModel
    {
        ITreeNodeViewModel Parent { get; }

        string Name { get; }

        string SearchedText { get; }

        void ResetSearch();

        bool Matches(Predicate<string> accept, string searchedText);
    }
}
