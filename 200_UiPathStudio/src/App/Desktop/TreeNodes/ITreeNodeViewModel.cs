using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace UiPath.Studio.App.Desktop.TreeNodes
{
    /// <summary>
    /// A node of a tree panel over a model of type <typeparamref name="T"/>.
    /// </summary>
    public interface ITreeNodeViewModel<T> : INotifyPropertyChanged
    {
        T Model { get; }

        /// <summary>Null for a top node.</summary>
        ITreeNodeViewModel<T> Parent { get; }

        string DisplayName { get; }

        IEnumerable<ITreeNodeViewModel<T>> Children { get; }

        bool IsExpanded { get; set; }

        bool IsSelected { get; set; }

        /// <summary>False while a search hides the node.</summary>
        bool IsVisible { get; set; }

        /// <summary>Shown apart from the other nodes, such as a project's entry point.</summary>
        bool IsDistinct { get; set; }

        /// <summary>
        /// Shows the node when its name holds the text (ignoring case) or one of its children is
        /// shown; an empty text shows every node. Returns whether the node is shown.
        /// </summary>
        bool ApplyFilter(string searchText);

        /// <summary>What a double click or Enter on the node does.</summary>
        void Execute();

        void Rename();

        void Delete();

        /// <summary>Runs the action on this node, then on each of its parents up to the top node.</summary>
        void WalkUp(Action<ITreeNodeViewModel<T>> action);

        /// <summary>The node's position among its parent's children (-1 for a top node).</summary>
        int Index { get; }
    }

    public static class TreeNodeViewModelExtensions
    {
        /// <summary>The display names from the top node down to this one, joined by '/'.</summary>
        public static string GetTreePathAsString<T>(this ITreeNodeViewModel<T> node)
        {
            var names = new List<string>();
            for (var current = node; current != null; current = current.Parent)
            {
                names.Insert(0, current.DisplayName);
            }

            return string.Join("/", names);
        }
    }
}
