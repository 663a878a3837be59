/*
 * Lets the user pick a folder to publish a package into by opening a folder dialog at a starting
 * folder chosen in this order: the parent of the current feed path, then the last browsed
 * directory if it still exists, then the default project folder if it exists, and otherwise My
 * Documents. Returns the chosen folder, or null when the dialog result is not true.
 */
using System;
using System.IO.Abstractions;
using UiPath.Studio.App.Publish.Services;
using UiPath.Studio.Contracts.Configuration;
using UiPath.Studio.Contracts.Desktop;

namespace UiPath.Studio.App.Desktop.Publish.ViewModels
{
    public sealed class PublishDirectoryFeedBrowser : IPublishDirectoryFeedBrowser
    {
        private readonly IFileSystem _fileSystem;
        private readonly IDialogService _folderDialogService;
        private readonly IPathConstants _pathConstants;

        public PublishDirectoryFeedBrowser(IFileSystem fileSystem, IDialogService folderDialogService,
            IPathConstants pathConstants)
        {
            _fileSystem = fileSystem;
            _folderDialogService = folderDialogService;
            _pathConstants = pathConstants;
        }

        /// <summary>
        /// Any exception from GetParent is swallowed, for example when feedUrl is not a valid path.
        /// A root such as C:\ has a null parent, so reading FullName throws and is also swallowed.
        /// Either way the code falls through to the history and default folders.
        /// </summary>
        public string GetFeed(string feedUrl, string lastDirectory)
        {
            string dialogInitialFolder = null;
            try
            {
                if (!string.IsNullOrEmpty(feedUrl))
                {
                    dialogInitialFolder = _fileSystem.Directory.GetParent(feedUrl).FullName;
                }
            }
            catch
            {
                // empty
            }

            if (string.IsNullOrEmpty(dialogInitialFolder))
            {
                dialogInitialFolder = GetDialogInitialFolder(lastDirectory) ?? GetDialogInitialDefaultFolder();
            }

            bool? result = _folderDialogService.ShowSelectFolderDialog(LocalizationResources.strings.PublishWindow_FolderDialogTitle,
                dialogInitialFolder, out var selectedFolder);

            // A cancelled or dismissed dialog (false or null) yields null, which
            // ExecuteBrowseFolder treats as no change.
            return result == true ? selectedFolder : null;
        }

        private string GetDialogInitialDefaultFolder()
        {
            var myDocuments = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
            var defaultProjectFolder = _pathConstants.DefaultProjectFolder;
            // The default project folder is used instead of My Documents only when it exists on
            // disk.
            if (_fileSystem.Directory.Exists(defaultProjectFolder))
            {
                return defaultProjectFolder;
            }

            return myDocuments;
        }

        private string GetDialogInitialFolder(string lastDirectory)
        {
            // A null or empty lastDirectory fails Exists, so the caller moves on to the default
            // folder.
            if (_fileSystem.Directory.Exists(lastDirectory))
            {
                return lastDirectory;
            }

            return null;
        }
    }
}
