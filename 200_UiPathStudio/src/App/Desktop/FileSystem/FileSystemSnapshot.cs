/*
 * Holds one scan's results in two maps, both keyed by a directory's full path: one to its
 * subdirectories, one to its files. The enumerator fills it through SetDirectories and SetFiles
 * and then only reads it. Lookups of unknown paths return empty arrays.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;
using System.Linq;

namespace UiPath.Studio.App.Desktop.FileSystem
{
    public sealed class FileSystemSnapshot
    {
        private readonly Dictionary<string, IReadOnlyCollection<IDirectoryInfo>> _dirMap = new Dictionary<string, IReadOnlyCollection<IDirectoryInfo>>();
        private readonly Dictionary<string, IReadOnlyCollection<IFileInfo>> _filesMap = new Dictionary<string, IReadOnlyCollection<IFileInfo>>();

        internal IReadOnlyCollection<IDirectoryInfo> GetDirectories(string directory)
        {
            // Keys use the default string comparer, so the path must match the stored FullName
            // exactly, including case and any trailing separator.
            _dirMap.TryGetValue(directory, out var subDirs);

            return subDirs ?? Array.Empty<IDirectoryInfo>();
        }

        internal IReadOnlyCollection<IFileInfo> GetFiles(string directory)
        {
            _filesMap.TryGetValue(directory, out var files);

            return files ?? Array.Empty<IFileInfo>();
        }

        /// <summary>
        /// Setting the same path again replaces the earlier entry.
        /// </summary>
        internal void SetDirectories(string dirPath, IDirectoryInfo[] subDirs)
        {
            _dirMap[dirPath] = subDirs;
        }

        internal void SetFiles(string dirPath, IFileInfo[] files)
        {
            _filesMap[dirPath] = files;
        }

        /// <summary>
        /// The directories that the scan entered (hidden ones are not entered).
        /// </summary>
        internal string[] GetAllDirectories()
        {
            return _dirMap.Keys.ToArray();
        }

        /// <summary>
        /// Unlike GetAllVisibleFiles, this includes files marked hidden.
        /// </summary>
        internal string[] GetAllFiles()
        {
            return _filesMap.SelectMany(kv => kv.Value)
                .Select(f => f.FullName)
                .ToArray();
        }

        /// <summary>
        /// Hidden directories are never entered by the scan, and this also drops hidden files
        /// inside visible directories.
        /// </summary>
        internal string[] GetAllVisibleFiles()
        {
            return _filesMap.SelectMany(kv => kv.Value)
                .Where(f => !f.Attributes.HasFlag(FileAttributes.Hidden))
                .Select(f => f.FullName)
                .ToArray();
        }
    }
}
