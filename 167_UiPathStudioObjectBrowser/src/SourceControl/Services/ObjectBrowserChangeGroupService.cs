/*
 * Sorts changed file paths that lie under the local library source into a tree of change groups
 * that follows the object browser hierarchy. GetGroupsAsync keeps only the paths under the source
 * folder and fetches the root models. CreateGroups then walks each root through
 * AssignPathRecursive and AssignChildPaths, and every group that claims a path removes it from one
 * shared mutable set. Children are walked before their parent claims anything, so the deepest
 * matching object wins a path. Paths under ".index" get their own group, and whatever is still
 * unclaimed attaches to the single root group that is returned.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using UiPath.Project;
using UiPath.Shared.EnumerableExtensions;
using UiPath.Shared.Extensions;
using UiPath.Studio.ObjectBrowser.LocalizationResources;
using UiPath.Studio.ObjectBrowser.Models;
using UiPath.Studio.ObjectBrowser.Services;
using UiPath.Studio.ObjectBrowser.SourceControl.Services.Interfaces;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.ViewModels.ChangesTree;

namespace UiPath.Studio.ObjectBrowser.SourceControl.Services
{
    internal class ObjectBrowserChangeGroupService : IObjectBrowserChangeGroupService
    {
        private readonly IObjectBrowserShellService _browserService;
        /// <summary>
        /// One shared empty array, returned by every early exit in GetGroupsAsync.
        /// </summary>
        private static readonly IChangeGroup[] DefaultResult = Array.Empty<IChangeGroup>();
        private readonly IFolderOrganizer _folderOrganizer;

        public ObjectBrowserChangeGroupService(IObjectBrowserShellService browserService, 
            IFolderOrganizer folderOrganizer)
        {
            _browserService = browserService;
            _folderOrganizer = folderOrganizer;
        }

        /// <summary>
        /// The result is either empty or a one-element array that holds the root group built by
        /// CreateGroups.
        /// </summary>
        public async Task<IReadOnlyCollection<IChangeGroup>> GetGroupsAsync(IReadOnlyCollection<string> pathList)
        {
            CheckArguments(pathList);
            
            if (pathList.Count == 0)
                return DefaultResult;

            if (!_browserService.IsSupported())
                return DefaultResult;

            var source = _browserService.GetLocalSource();
            if (source == null)
                return DefaultResult;

            var sourcePath = source.FolderPath;

            // The set removes duplicate paths, and the recursive walk removes paths from it as
            // groups claim them.
            var pathsInLibrary = pathList.Where(p => sourcePath.IsPathBaseOf(p)).ToHashSet();
            if (pathsInLibrary.Count == 0)
                return DefaultResult;

            // A null model is passed here to get the top-level models that CreateGroups walks.
            var rootModels = await _browserService.GetObjectsAsync(source, null);
            if (rootModels == null)
            {
                System.Diagnostics.Trace.TraceError("GetGroupsAsync: unexpected null app models");
                return DefaultResult;
            }

            return await CreateGroups(source, sourcePath, pathsInLibrary, rootModels);
        }

        private static void CheckArguments(IReadOnlyCollection<string> pathList)
        {
            if (pathList == null)
                throw new ArgumentNullException(nameof(pathList));
        }

        /// <summary>
        /// Builds a group for each child, fills it recursively and keeps only groups that have
        /// content, then replaces modelGroup.Children with that list.
        /// </summary>
        private async Task AssignChildPaths(LibrarySourceModel source, ChangeGroup modelGroup, 
            ISet<string> pathsLeft, string parentPath, ObjectModel[] children)
        {
            var childGroups = new List<ChangeGroup>();
            foreach (var child in children)
            {
                var childPath = PathCombineNoCheck(parentPath, child.Name);
                var childGroup = await CreateChangeGroup(child, childPath);
                await AssignPathRecursive(source, child, childGroup, pathsLeft, childPath);

                if (childGroup.HasContent())
                    childGroups.Add(childGroup);
            }

            // This replaces the children outright; AssignPathRecursive appends folder groups only
            // after this call returns.
            modelGroup.Children = childGroups;
        }

        private async Task AssignPathRecursive(LibrarySourceModel source, ObjectModel model, 
            ChangeGroup modelGroup,
            ISet<string> pathsLeft, string parentPath)
        {
            // Descendants are handled first, so paths inside a child's folder are removed before
            // this model takes its own.
            var children = await _browserService.GetObjectsAsync(source, model);
            if (children != null)
                await AssignChildPaths(source, modelGroup, pathsLeft, parentPath, children);

            // Once every path is claimed, the object path lookup is skipped.
            if (pathsLeft.Count == 0)
                return;

            var objDir = await _browserService.GetObjectPath(source, model);
            if (objDir == null) return;

            // Paths that equal the object's directory belong to this group itself.
            modelGroup.Paths = pathsLeft.Where(p => objDir.IsPathEqual(p)).ToList();
            modelGroup.Paths.ForEach(p => pathsLeft.Remove(p));

            // Descendant paths are counted after exact matches are gone. For objDir "C:\Lib\App",
            // "C:\Lib\App\a.json" is a direct sub path and is added to Paths (the == check is
            // ordinal), while every sub path, nested ones such as "C:\Lib\App\x\b.json" included,
            // also goes to the folder organizer.
            var subPaths = pathsLeft.Where(p => objDir.IsPathBaseOf(p)).ToList();
            if (subPaths.Count > 0)
            {
                var directSubPaths = subPaths.Where(a => Path.GetDirectoryName(a) == objDir);
                modelGroup.Paths = modelGroup.Paths.Concat(directSubPaths).ToList();

                var folders = await _folderOrganizer.GetGroupsAsync(objDir, subPaths);
                modelGroup.Children = modelGroup.Children.Concat(folders).ToList();
            }

            // Removing the sub paths keeps ancestor objects from claiming them again.
            subPaths.ForEach(p => pathsLeft.Remove(p));
        }

        /// <summary>
        /// Moves every remaining path under sourcePath\folderName into one flat folder group and
        /// removes those paths from the shared set.
        /// </summary>
        private void AssociateRootContent(string sourcePath, HashSet<string> pathsInLibrary, 
            List<IChangeGroup> results, string folderName, string displayName)
        {
            var folderPath = PathCombineNoCheck(sourcePath, folderName);
            var indexPaths = pathsInLibrary.Where(p => folderPath.IsPathBaseOf(p)).ToList();

            if (indexPaths.Count > 0)
            {
                results.Add(new ChangeGroup
                {
                    DisplayName = displayName,
                    PathDescription = Resources.ObjectBrowserProjectUIDescriptorsNodeTitle + @"\" + folderName,
                    Paths = indexPaths,
                    IconKey = "FolderIcon"
                });

                indexPaths.ForEach(p => pathsInLibrary.Remove(p));
            }
        }

        /// <summary>
        /// Builds a group with no paths or children; the callers fill those in.
        /// </summary>
        private async Task<ChangeGroup> CreateChangeGroup(ObjectModel model, string fullPath)
        {
            return new ChangeGroup
            {
                DisplayName = model.Name,
                PathDescription = fullPath,
                IconKey = IconKeys.GetIconKey(model)
            };
        }

        private async Task<IReadOnlyCollection<IChangeGroup>> CreateGroups(LibrarySourceModel source, string sourcePath, 
            HashSet<string> pathsInLibrary, ObjectModel[] rootModels)
        {
            var results = new List<IChangeGroup>();
            foreach (var model in rootModels)
            {
                var modelPath = PathCombineNoCheck(Resources.ObjectBrowserProjectUIDescriptorsNodeTitle, model.Name);
                var rootGroup = await CreateChangeGroup(model, modelPath);
                await AssignPathRecursive(source, model, rootGroup, pathsInLibrary, modelPath);
                if (rootGroup.HasContent())
                    results.Add(rootGroup);
            }

            // Runs after the model walk, so it only sees paths that no object claimed.
            AssociateRootContent(sourcePath, pathsInLibrary, results, 
                ".index", Resources.IndexData);

            // The root group takes every path still left in the set, so no filtered path drops out
            // of the result.
            var root = new ChangeGroup
            {
                DisplayName = Resources.ObjectBrowserProjectUIDescriptorsNodeTitle,
                Children = results,
                PathDescription = Resources.ObjectBrowserProjectUIDescriptorsNodeTitle,
                Paths = pathsInLibrary,
                IconKey = "UIDescriptorsIcon"
            };

            return new[] { root };
        }

        /// <summary>
        /// Joins with the platform separator and no normalizing: "A" and "B" become "A\B" on
        /// Windows, and a parent that ends in a separator gives a doubled one.
        /// </summary>
        private string PathCombineNoCheck(string parent, string child)
        {
            return parent + Path.DirectorySeparatorChar + child;
        }
    }
}
