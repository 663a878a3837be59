/*
 * Pairs a display name with the action that reorders a CollectionViewSource's entries, plus a flag
 * for options that are listed but cannot be chosen. The tooltip repeats the name.
 */
using System;
using System.Windows.Data;

namespace UiPath.ClipboardAI.ViewModels
{
    internal class SortingOption
    {
        public SortingOption(string name, Action<CollectionViewSource> sortingAction, bool isEnabled = true)
        {
            Name = name;
            SortingAction = sortingAction;
            IsEnabled = isEnabled;
        }

        public string Name { get; }

        public bool IsEnabled { get; }

        public string ToolTip => Name;

        public Action<CollectionViewSource> SortingAction { get; }
    }
}
