using System;
using System.Collections.Generic;
using UiPath.Studio.ObjectBrowser.Models;

namespace UiPath.Studio.ObjectBrowser.NodeModels
{
    /// <summary>
    /// Object node backed by a library source and its references.
    /// </summary>
    public interface IObjectNodeModel : INodeModel
    {
        string Id { get; }
        string ParentRef { get; set; }
        string Reference { get; set; }
        string Description { get; set; }
        string FolderPath { get; set; }
        LibrarySourceModel Source { get; set; }
        IObjectBrowserChildrenFactory ChildrenFactory { get; }
        IReadOnlyCollection<IObjectNodeModel> GetAllChildren();

        string Type { get; set; }

        ObjectModel GetObjectModel();

        /// <summary>
        /// The only possible "magical" value of this is <see cref="ObjectConstants.ObjectBrowserLoadingType"/> where the "..."
        /// is placed for the given node model, use it to decide if a node model is visible or not in an explicit manner
        /// </summary>
        Func<ObjectModel, bool> IsVisibleChild { get; set; }
    }
}
