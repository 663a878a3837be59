/*
 * A project explorer node for the object library that lists the folders, then the files, of the
 * directory holding the objects. Each child is built through a factory scoped to the project. The
 * directory comes from the browser service's local source, used as is for the Library type and
 * resolved through the service otherwise; without a local source the node has no children.
 * Children are cached until a refresh is asked for, and two items are equal when they share a
 * project.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Studio.App.Desktop.ProjectItems;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Desktop;
using UiPath.Studio.Contracts.ProjectItems;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;

namespace UiPath.Studio.ObjectBrowser.ProjectExplorer
{

    public class ObjectProjectItem : ProjectItemBase, IEquatable<ObjectProjectItem>
    {
        private readonly IObjectsItemFactory.Factory _itemfactory;
        private readonly IObjectBrowserShellService _browserService;
        private readonly IExtendedFileSystem _fileSystem;
        private readonly IProject _project;

        public ObjectProjectItem(IProjectItem parent, 
            IProject project, 
            ObjectModel model, 
            IObjectsItemFactory.Factory itemfactory, 
            IObjectBrowserShellService browserService,
            IExtendedFileSystem fileSystem)
            : base(parent)
        {
            _itemfactory = itemfactory;
            _browserService = browserService;
            _fileSystem = fileSystem;
            _project = project;

            ObjectModel = model;
            Name = ObjectModel.Name;
            Location = ObjectBrowserShellService.GetProjectLibrayPath(project.Directory);

            OrderNumber = 51d;
        }

        /// <summary>
        /// Model and name are ignored, so every instance for one project compares equal; a null
        /// other never matches, because the constructor already dereferences the project.
        /// </summary>
        public bool Equals(ObjectProjectItem other)
        {
            return _project == other?._project;
        }

        public override bool Equals(object obj)
        {
            return obj is ObjectProjectItem other && Equals(other);
        }

        public override int GetHashCode()
        {
            // The hash is built from the project's hash alone, which keeps it consistent with
            // Equals.
            return $"{nameof(ObjectProjectItem)}@{_project.GetHashCode()}".GetHashCode();
        }

        public override ProjectItemType ProjectItemType => ProjectItemType.Library;
        public delegate ObjectProjectItem Factory(IProjectItem parent, IProject project, ObjectModel model);

        public ObjectModel ObjectModel { get; }

        public override IReadOnlyCollection<IProjectItem> GetChildren(bool refresh = false)
        {
            // A cached list is returned unless refresh is set; a null cache, as left by a run with
            // no local source, makes every later call enumerate again.
            if (!refresh && _children != null)
                return _children;

            // Blocks on the async lookup; a null result leaves the cache null and hands back a
            // fresh empty list.
            _children = GetChildrenAsync().Result?.ToList();

            return _children ?? new List<IProjectItem>();
        }

        private async Task<IEnumerable<IProjectItem>> GetChildrenAsync()
        {
            var directory = await GetObjectPath();
            if (directory == null)
                return null;
            var d = _fileSystem.DirectoryInfo.FromDirectoryName(directory);

            var itemFactory = _itemfactory.Invoke(_project);
            var directoryItems = d.EnumerateDirectories().Select(a => itemFactory.CreateFolderProjectItem(this, a.FullName));
            var folderItems = d.EnumerateFiles().Select(a => itemFactory.CreateFileProjectItem(this, a.FullName));
            return directoryItems.Concat<IProjectItem>(folderItems);
        }

        private async Task<string> GetObjectPath()
        {
            var source = _browserService.GetLocalSource();
            if (source == null)
                return null;
            // The Library model, as built by the explorer service, points straight at the local
            // source folder without asking the service for a path.
            if (ObjectModel.Type == "Library")
                return source.FolderPath;

            return await _browserService.GetObjectPath(source, ObjectModel);
        }
    }
}
