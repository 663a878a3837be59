using System.Collections.Generic;
using UiPath.Studio.OnlineServices.Models;

namespace UiPath.Studio.Orchestrator.Folders.Models
{
    /// <summary>
    /// The folders of the connected server, the current one with its resources, and the settings
    /// they were read with.
    /// </summary>
    public interface IFoldersContext
    {
        IEnumerable<FolderResource> Items { get; }

        /// <summary>The folder whose resources are shown; null when no folder can be selected.</summary>
        FolderResource CurrentItem { get; }

        IOnlineServicesConnectionSettings ConnectionSettings { get; }
    }

    public class FoldersContext : IFoldersContext
    {
        public FoldersContext(IOnlineServicesConnectionSettings connectionSettings, IEnumerable<FolderResource> items, FolderResource currentItem)
        {
            ConnectionSettings = connectionSettings;
            Items = items;
            CurrentItem = currentItem;
        }

        public IEnumerable<FolderResource> Items { get; }

        public FolderResource CurrentItem { get; }

        public IOnlineServicesConnectionSettings ConnectionSettings { get; }
    }
}
