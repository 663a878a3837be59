using System.Collections;

namespace UiPath.Studio.App.Desktop.Trees
{
    /// <summary>
    /// The view model of a tree panel: its top nodes and the search over them.
    /// </summary>
    public interface IGenericTreeViewModel
    {
        IEnumerable Nodes { get; }

        /// <summary>Hides the nodes that don't match the text; an empty text shows them all.</summary>
        void Search(string searchText);
    }
}
