using System.Collections.ObjectModel;
using UiPath.Studio.ObjectBrowser.NodeModels;

namespace UiPath.Studio.ObjectBrowser
{

    /// <summary>
    /// View model of an application library node, with its selectable versions.
    /// </summary>
    public interface IApplicationViewModel : IObjectBrowserNodeViewModel, IObjectBrowserNodeDragEvents, IPublishableObject
    {
        /// <summary>
        /// The currently selected version od the app library.
        /// </summary>
        IObjectNodeModel SelectedVersion { get; set; }

        /// <summary>
        /// All versions of the application library.
        /// This collection is populated when loading the node children.
        /// </summary>
        ObservableCollection<IObjectNodeModel> Versions { get; set; }

        /// <summary>
        /// Flag that switches the "Show all old versions" checkbox.
        /// If this flag is false, only the default and installed versions
        /// are shown, while setting this flag to true will display all
        /// versions of the library.
        /// </summary>
        bool ShowAllVersions { get; set; }

        /// <summary>
        /// Populates the versions from the actual library-e.
        /// </summary>
        void PopulateVersions();
    } 
}
