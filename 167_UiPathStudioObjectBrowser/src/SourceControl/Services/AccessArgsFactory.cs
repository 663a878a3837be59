using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Threading.Tasks;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.SourceControl.Services.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.ObjectBrowser.SourceControl.Services
{
    /// <summary>
    /// Access arguments over an object's folder. Without source control, or for an object that has
    /// no folder, there are none.
    /// </summary>
    internal class AccessArgsFactory : IAccessArgsFactory
    {
        private readonly Func<ISourceControlServiceRepository> _getServiceRepo;
        private readonly IObjectBrowserShellService _browserService;
        private readonly IFileSystem _fileSystem;

        public AccessArgsFactory(Func<ISourceControlServiceRepository> getServiceRepo, IObjectBrowserShellService browserService, IFileSystem fileSystem)
        {
            _getServiceRepo = getServiceRepo;
            _browserService = browserService;
            _fileSystem = fileSystem;
        }

        public async Task<BeginAccessArgs> CreateBeginAccessArgs(LibrarySourceModel source, ObjectModel model, bool excludeChildren)
        {
            var folder = await GetObjectFolder(source, model);
            if (folder == null)
                return null;

            var args = new BeginAccessArgs(folder, AccessMode.Edit) { DisplayName = model.Name };
            if (excludeChildren)
            {
                // Child objects live in folders below their parent's: an edit of the parent leaves them to their own access.
                var excluded = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
                foreach (var child in await _browserService.GetObjectsAsync(source, model) ?? Array.Empty<ObjectModel>())
                {
                    var childPath = await _browserService.GetObjectPath(source, child);
                    if (childPath != null)
                        excluded.Add(childPath);
                }

                args.ExcludedChildren = excluded;
            }

            return args;
        }

        public async Task<IEndAccessArgs> CreateEndAccessArgs(LibrarySourceModel source, ObjectModel model)
        {
            var folder = await GetObjectFolder(source, model);
            return folder == null ? null : new EndAccessArgs(folder);
        }

        private async Task<DirectoryInfoBase> GetObjectFolder(LibrarySourceModel source, ObjectModel model)
        {
            if (model == null || _getServiceRepo() == null)
                return null;

            var path = await _browserService.GetObjectPath(source, model);
            return path == null ? null : _fileSystem.DirectoryInfo.FromDirectoryName(path);
        }
    }
}
