/*
 * Finds project files and folders that the project metadata lists under a given tree node but that
 * do not exist on disk, and creates placeholder project items for them. Both methods resolve each
 * recorded FileName against the project directory and compare the result with the parent's path.
 * That path comes from GetPath, so children of a placeholder are matched against where it should
 * be. The file method yields one item per missing file directly in the parent. The folder method
 * yields one item per missing top-level subfolder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Project.ProjectData.Metadata;
using UiPath.Shared;
using UiPath.Shared.Extensions;
using UiPath.Studio.Contracts;
using UiPath.Studio.Contracts.Interfaces;
using UiPath.Studio.Plugin.Workflow.Contracts.Project;
using UiPath.Studio.Plugin.Workflow.Project.ProjectItems;
using UiPath.Studio.App.Desktop.ProjectItems.Interfaces;

namespace UiPath.Studio.Plugin.Workflow.Shell.Project
{
    internal static class MissingProjectItemsHelper
    {
        internal static IEnumerable<IProjectItem> CreateMissingFilesProjectItems(IProjectItem parent, IWorkflowProjectModel project, Func<IErrorsService> errorsServiceFactory, IFileSystem fileSystem)
        {
            var missingProjectItems = new List<IProjectItem>();
            // When project is null, the null-conditional chain makes this list null, and the
            // method returns an empty list. Only entries whose containing directory equals the
            // parent's path are kept, so files in deeper subfolders are left to the folder items.
            var missingProjectFileInfos = project
                ?.GetAllFileInfo<ProjectFileInfo>()
                .Where(tc => GetPath(parent).IsPathEqual(Path.GetDirectoryName(Path.Combine(project.Directory, tc.FileName))))
                .ToList();

            if (missingProjectFileInfos != null && missingProjectFileInfos.Any())
            {
                foreach (var projectFileInfo in missingProjectFileInfos)
                {
                    var path = projectFileInfo.FileName.MakeAbsolute(project.Directory);

                    // Files that exist on disk are skipped, because only absent files get a
                    // placeholder.
                    if (fileSystem.File.Exists(path))
                        continue;
                    
                    // The subtype is picked from the runtime type of the metadata entry. Only test
                    // cases get the errors service factory, and any unmatched type falls back to a
                    // workflow-template placeholder.
                    MissingFileProjectItem missingProjectItem = projectFileInfo switch
                    {
                        TestCaseFileInfo testCaseFileInfo => new MissingTestCaseProjectItem(parent, path, testCaseFileInfo, errorsServiceFactory),
                        TestCaseTemplateFileInfo => new MissingTestCaseTemplateProjectItem(parent, path),
                        ExecutionTemplateFileInfo => new MissingExecutionTemplateProjectItem(parent, path),
                        _ => new MissingWorkflowTemplateProjectItem(parent, path)
                    };
                    missingProjectItems.Add(missingProjectItem);
                }
            }

            return missingProjectItems;
        }

        internal static IEnumerable<IProjectItem> CreateMissingFoldersProjectItems(IProjectItemFactory factory, IProjectItem parent, IWorkflowProjectModel project, IFileSystem fileSystem)
        {
            var parentLocation = GetPath(parent);
            // For a parent at C:\P and a file whose directory is C:\P\A\B, the relative path A\B
            // is reduced by GetRootFolder to A. Files that sit directly in the parent give an
            // empty name and are dropped. Distinct ignores case, so A and a produce a single
            // folder.
            var directories = project
                ?.GetAllFileInfo<ProjectFileInfo>()
                .Where(tc => parentLocation.IsPathBaseOf(Path.GetDirectoryName(Path.Combine(project.Directory, tc.FileName))))
                .Select(tc => GetRootFolder(Path.GetDirectoryName(Path.Combine(project.Directory, tc.FileName)).GetPathRelativeTo(parentLocation)))
                .Where(p => !p.IsNullOrEmpty())
                .Distinct(StringComparer.OrdinalIgnoreCase)
                .ToList();

            var missingProjectItems = new List<IProjectItem>();
            if (directories != null && directories.Any())
            {
                foreach (var directory in directories)
                {
                    var path = Path.Combine(parentLocation, directory);
                    // A placeholder is created only when the combined folder path is absent on
                    // disk.
                    if (!fileSystem.Directory.Exists(path))
                    {
                        missingProjectItems.Add(new MissingFolderProjectItem(factory, parent, path));
                    }
                }
            }

            return missingProjectItems;
        }

        /// <summary>
        /// A placeholder item has no real Location, so its MissingLocation is used instead. This
        /// lets nested missing folders and files resolve under a missing parent.
        /// </summary>
        private static string GetPath(IProjectItem projectItem) =>
            projectItem is IMissingProjectItem
                ? ((IMissingProjectItem)projectItem).MissingLocation
                : projectItem.Location;

        /// <summary>
        /// Walks up with Path.GetDirectoryName until no parent remains, and returns the first
        /// segment of a relative path. For example, A\B\C becomes A\B, then A, where the parent is
        /// empty and the loop stops.
        /// </summary>
        private static string GetRootFolder(string path)
        {
            while (true)
            {
                var parent = Path.GetDirectoryName(path);
                if (string.IsNullOrEmpty(parent))
                    break;
                path = parent;
            }

            return path;
        }
    }
}
