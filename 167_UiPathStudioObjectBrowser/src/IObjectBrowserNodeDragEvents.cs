using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser
{
    /// <summary>
    /// Defines the methods needed for drag and copy events on an object browser node.
    /// </summary>
    public interface IObjectBrowserNodeDragEvents
    {
        /// <summary>
        /// Determinates wether a copy oparation can be done.
        /// </summary>
        /// <returns>True, if copy is possible, false, if not.</returns>
        bool CanCopyObject();

        /// <summary>
        /// Determinates wether copy to this node model is possible.
        /// </summary>
        /// <param name="objectNode">Node to be copied.</param>
        /// <param name="source">Object browser source.</param>
        /// <returns>True, if possible, false, if not.</returns>
        bool CanAcceptObject(ObjectModel objectNode, LibrarySourceModel source);

        /// <summary>
        /// Performs actual copy to node.
        /// </summary>
        /// <param name="objectNode">Node to be copied.</param>
        /// <param name="source">Object browser source.</param>
        /// <param name="copyChilds">Flag for copy child nodes.</param>
        Task AcceptObject(ObjectModel objectNode, LibrarySourceModel source, bool copyChilds);

        /// <summary>
        /// Determinates if a node can accept a drop.
        /// </summary>
        /// <param name="draggedDataObject">Dragged data object.</param>
        bool CanAcceptDrop(IDataObject draggedDataObject);

        /// <summary>
        /// Performs actual drop of a data object to the node.
        /// </summary>
        /// <param name="draggedDataObject">Data object for drop.</param>
        void AcceptDrop(IDataObject draggedDataObject);

        /// <summary>
        /// Determines wether a node can be dragged.
        /// </summary>
        bool CanBeginDrag();

        /// <summary>
        /// Sets the data for drag action.
        /// </summary>
        void SetDragDropData(IDataObject data);

        /// <summary>
        /// Sets the content for drag action.
        /// </summary>
        void StartSetDragDropContent(IDataObject data);
    }
}
