using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Abstractions;

namespace UiPath.Studio.Shared
{
    public static class DirectoryExtensions
    {
        /// <summary>
        /// The files under the folder that match the pattern (in its subfolders too for
        /// AllDirectories); a folder that can't be listed (no access, gone meanwhile) is skipped
        /// instead of failing the whole listing.
        /// </summary>
        public static IEnumerable<string> EnumerateFilesSafe(this IDirectory directory, string path, string searchPattern, SearchOption searchOption)
        {
            var folders = new Stack<string>();
            folders.Push(path);
            while (folders.Count > 0)
            {
                var folder = folders.Pop();
                string[] files;
                try
                {
                    files = directory.GetFiles(folder, searchPattern, SearchOption.TopDirectoryOnly);
                    if (searchOption == SearchOption.AllDirectories)
                    {
                        foreach (var subfolder in directory.GetDirectories(folder))
                        {
                            folders.Push(subfolder);
                        }
                    }
                }
                catch (Exception e) when (e is UnauthorizedAccessException || e is IOException)
                {
                    continue;
                }

                foreach (var file in files)
                {
                    yield return file;
                }
            }
        }
    }
}
