namespace UiPath.Studio.ObjectBrowser.Services.Interfaces
{
    using System.Collections.Generic;
    using Contracts.Desktop.Trees;

    /// <summary>
    /// An interface for implementing copy and paste of descriptors with options for a tree view.
    /// </summary>
    public interface IObjectTreeCopyPasteHandler : ITreeClipboardCopyPasteHandler
    {
        /// <summary>
        /// Copy the provided enumeration of nodes with childs or not.
        /// </summary>
        /// <param name="data">The target data to be copied.</param>
        /// <param name="copyChilds">True for copying also childs, False otherwise.</param>
        void HandleCopyWithOptions(IEnumerable<object> data, bool copyChilds);
    }
}
