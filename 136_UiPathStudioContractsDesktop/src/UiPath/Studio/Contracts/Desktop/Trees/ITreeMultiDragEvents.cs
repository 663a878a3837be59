using System.Collections.Generic;
using System.Windows;

namespace UiPath.Studio.Contracts.Desktop.Trees
{
    /// <summary>
    /// A tree view model told of drags that start on several selected nodes at once.
    /// </summary>
    public interface ITreeMultiDragEvents : ITreeDragEvents
    {
        /// <summary>The effects that the drag of these nodes allows, with their data set on the data object.</summary>
        DragDropEffects OnBeginMultiDrag(IEnumerable<object> draggedObjectViewModels, IDataObject draggedDataObject);
    }
}
