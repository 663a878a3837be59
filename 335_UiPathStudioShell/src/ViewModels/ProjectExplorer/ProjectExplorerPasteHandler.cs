using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.App.Desktop.Trees.TreeNodes;
using UiPath.Studio.Contracts;
using UiPath.Studio.Shell.ViewModels.Project;

namespace UiPath.Studio.Shell.ViewModels
{
    /// <summary>
    /// Copy and paste in the project tree through the clipboard's file list: a copy puts the paths of
    /// the files and folders given; a paste copies the listed paths into the selected node (a file's
    /// folder for a file), keeping both copies when a name is taken.
    /// </summary>
    public sealed class ProjectExplorerPasteHandler : ITreeClipboardCopyPasteHandler
    {
        /// <summary>Makes the handler of one project tree.</summary>
        public delegate ProjectExplorerPasteHandler Factory(ProjectExplorerViewModel viewModel);

        private readonly ProjectExplorerViewModel _viewModel;
        private readonly IApplicationStateService _stateService;

        public ProjectExplorerPasteHandler(ProjectExplorerViewModel viewModel, IApplicationStateService stateService)
        {
            _viewModel = viewModel;
            _stateService = stateService;
        }

        public bool CanCopy() => _viewModel.SelectedItem is FileSystemProjectItemViewModelBase;

        public void HandleCopy(IEnumerable<object> data)
        {
            var paths = new StringCollection();
            paths.AddRange(data.OfType<FileSystemProjectItemViewModelBase>().Select(item => item.Path).ToArray());
            if (paths.Count > 0)
            {
                Clipboard.SetFileDropList(paths);
            }
        }

        public Task<bool> CanPaste()
            => Task.FromResult(_stateService.AllowFileOperations
                && _viewModel.SelectedItem is ProjectItemViewModelBase
                && Clipboard.ContainsFileDropList());

        public async Task<bool> HandlePaste()
        {
            if (!await CanPaste())
            {
                return false;
            }

            var paths = Clipboard.GetFileDropList().Cast<string>().ToArray();
            return await _viewModel.CopyFiles(paths, _viewModel.SelectedItem, allowDuplicates: true);
        }
    }
}
