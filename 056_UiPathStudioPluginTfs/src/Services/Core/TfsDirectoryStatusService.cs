/*
 * Propagates file status up the local directory tree. Every item in the status map that has a real
 * change walks its parent folders up to the repository root and raises each folder found in the
 * map to Unversioned or Modified. Map keys come from the caller's pathToKey, so the parent lookups
 * must use the same key form that built the map.
 */
using System;
using System.Collections.Generic;
using System.IO.Abstractions;
using System.Linq;
using UiPath.Project;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.Plugin.Tfs.Interfaces;
using UiPath.Studio.Shared;

namespace UiPath.Studio.Plugin.Tfs.Services.Core
{
    internal class TfsDirectoryStatusService
    {
        private readonly IFileSystem _fileSystem;
        private readonly string _repositoryPath;

        public TfsDirectoryStatusService(IFileSystem fileSystem, string repositoryPath)
        {
            _fileSystem = fileSystem;
            _repositoryPath = repositoryPath;
        }

        /// <summary>
        /// The changed items are copied into a list before the walk, because the walk changes
        /// directory statuses in that same map.
        /// </summary>
        internal void UpdateParentDirectoryStatus(IDictionary<string, TfsItem> statusMap, Func<string, string> pathToKey)
        {
            var editedDirectories = statusMap.Where(pair => IsModified(pair.Value)).ToList();
            foreach (var editedDirectory in editedDirectories)
            {
                UpdateParentDirectoryStatus(editedDirectory.Value, statusMap, pathToKey);
            }
        }

        private void UpdateParentDirectoryStatus(TfsItem editedFile, IDictionary<string, TfsItem> statusMap, Func<string, string> pathToKey)
        {
            var path = editedFile.LocalItem;
            while (true)
            {
                // Stops at the repository root, so folders above the repository are never touched.
                if (path.IsPathEqual(_repositoryPath))
                {
                    break;
                }

                var directoryName = _fileSystem.Path.GetDirectoryName(path);
                if (directoryName == null)
                {
                    // GetDirectoryName returns null at a drive root, which ends walks for paths
                    // outside the repository.
                    break;
                }

                // Parent folders missing from the map are passed over, and the walk goes on
                // upward.
                if (statusMap.TryGetValue(pathToKey(directoryName), out var directory))
                {
                    // An unversioned file turns only a Normal folder into Unversioned; any other
                    // change makes a Normal or Unversioned folder Modified. So Modified outranks
                    // Unversioned.
                    if (directory.LocalStatus == Status.Normal && editedFile.LocalStatus == Status.Unversioned)
                    {
                        directory.LocalStatus = Status.Unversioned;
                    }
                    else if ((directory.LocalStatus == Status.Normal || directory.LocalStatus == Status.Unversioned)
                             && editedFile.LocalStatus != Status.Unversioned)
                    {
                        directory.LocalStatus = Status.Modified;
                    }
                    else
                    {
                        // Once a folder already holds an equal or stronger status, its ancestors
                        // were handled by an earlier walk, so stopping here avoids repeat work.
                        break;
                    }
                }

                path = directoryName;
            }
        }

        /// <summary>
        /// Both None and Normal count as unchanged.
        /// </summary>
        internal static bool IsModified(TfsItem item)
        {
            return item.LocalStatus != Status.None && item.LocalStatus != Status.Normal;
        }
    }
}
