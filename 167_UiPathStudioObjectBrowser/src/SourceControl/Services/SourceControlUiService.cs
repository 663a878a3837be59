/*
 * Supplies source control actions and badges for library folders in the object browser. The
 * service repository is fetched through the injected factory on each call and may be absent, in
 * which case nothing is returned. Actions are produced lazily for the folder's directory:
 * edit-access controls first, then the repository's context menu actions.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using System.Windows.Media;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.NodeModels;
using UiPath.Studio.ObjectBrowser.SourceControl.Services.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.ObjectBrowser.SourceControl.Services
{
    public class SourceControlUiService : IObjectBrowserSourceControlUiService
    {
        private readonly IFileSystem _fileSystem;
        private readonly Func<ISourceControlServiceRepository> _getServiceRepo;

        public SourceControlUiService(Func<ISourceControlServiceRepository> getServiceRepo, IFileSystem fileSystem)
        {
            _getServiceRepo = getServiceRepo;
            _fileSystem = fileSystem;
        }

        /// <summary>
        /// Only Library nodes have actions; any other node, or null, yields none.
        /// </summary>
        public IEnumerable<ActionControlDescription> EnumerateActions(IObjectNodeModel model)
        {
            if (model == null || model.Type != "Library")
            {
                yield break;
            }

            foreach (var action in EnumerateActions(model.FolderPath))
            {
                yield return action;
            }
        }

        public async Task<ImageSource> GetSourceControlBadge(IObjectNodeModel model)
        {
            // Null is returned when there is no repository, no badge service or no folder path.
            var badgeService = _getServiceRepo()?.GetFileBadgeService();
            if (badgeService == null)
            {
                return null;
            }

            var folderPath = model.FolderPath;
            if (folderPath == null)
            {
                return null;
            }

            DirectoryInfoBase directoryInfo = _fileSystem.DirectoryInfo.FromDirectoryName(folderPath);
            return await badgeService.GetBadgeAsync(directoryInfo);
        }

        public IEnumerable<ActionControlDescription> EnumerateActions(string path)
        {
            if (path == null)
            {
                yield break;
            }

            // Because this is an iterator, it runs only when enumerated, so the repository is
            // fetched at enumeration time.
            var repo = _getServiceRepo();
            if (repo == null)
            {
                yield break;
            }

            DirectoryInfoBase modelDirInfo = _fileSystem.DirectoryInfo.FromDirectoryName(path);

            // Access controls come before context menu actions.
            foreach (var action in EnumerateAccessActions(modelDirInfo, repo))
            {
                yield return action;
            }

            var contextMenuService = repo.GetContextMenuService();
            if (contextMenuService != null)
            {
                foreach (var action in contextMenuService.EnumerateActions(modelDirInfo))
                {
                    yield return action;
                }
            }
        }

        private IEnumerable<ActionControlDescription> EnumerateAccessActions(DirectoryInfoBase modelDirInfo, ISourceControlServiceRepository repo)
        {
            // Both the status service and the command factory are needed; without either, no
            // access control is offered.
            var itemStatusService = repo.GetItemStatusService();
            if (itemStatusService == null)
            {
                yield break;
            }

            var accessCommandFactory = repo.GetAccessCommandFactory();
            if (accessCommandFactory == null)
            {
                yield break;
            }

            // Unversioned folders get no access control and Unlocked gets a begin-edit control;
            // any other status, null included, gets an end-edit control.
            Status? status = itemStatusService.GetItemStatus(modelDirInfo.FullName, false);
            if (status == Status.Unversioned)
            {
                yield break;
            }

            if (status == Status.Unlocked)
            {
                var beginArgs = new BeginAccessArgs(modelDirInfo, AccessMode.Edit);
                yield return accessCommandFactory.CreateBeginEditControl(beginArgs);
            }
            else
            {
                yield return accessCommandFactory.CreateEndEditControl(new EndAccessArgs(modelDirInfo));
            }
        }
    }
}
