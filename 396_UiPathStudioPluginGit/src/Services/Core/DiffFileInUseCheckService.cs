/*
 * Finds the first file among those differing between two trees that another process holds open, so
 * a branch switch can be refused before it starts. Each diff entry's path is tested, and its old
 * path too when it was renamed. The test tries to open the working-directory file for exclusive
 * write access. Any unexpected error is traced and yields an empty result rather than an
 * exception.
 */
using System;
using System.IO;
using System.IO.Abstractions;
using LibGit2Sharp;
using UiPath.Shared;
using UiPath.Studio.Plugin.Git.Extensions;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class DiffFileInUseCheckService : IDiffFileInUseCheckService
    {
        private readonly IFileSystem _fileSystem;

        public DiffFileInUseCheckService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public FileInUseResult TryFindFileInUseForDiff(IRepository repository, Tree diffLeft, Tree diffRight)
        {
            string workDir = null;
            var result = new FileInUseResult();
            try
            {
                // A missing tree on either side, such as an unborn head, skips the check and
                // reports no file in use.
                if (diffLeft == null || diffRight == null)
                {
                    return result;
                }

                workDir = repository.GetWorkingDirectory();
                var patch = repository.Diff.Compare<Patch>(diffLeft, diffRight);
                foreach (var entry in patch)
                {
                    bool? inUse = CheckInUse(workDir, entry.Path);
                    if (inUse == true)
                    {
                        // Only the first locked file is reported; the loop stops there.
                        result.FileInUse = NormalizePath(entry.Path);
                        break;
                    }

                    if (entry.Path != entry.OldPath)
                    {
                        inUse = CheckInUse(workDir, entry.OldPath);
                        if (inUse == true)
                        {
                            result.FileInUse = NormalizePath(entry.OldPath);
                            break;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                ExceptionMethods.Trace(e, nameof(TryFindFileInUseForDiff));
            }

            return result;
        }

        private static string NormalizePath(string path)
        {
            return path.Replace(System.IO.Path.AltDirectorySeparatorChar, System.IO.Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Returns null when the path is empty or the file does not exist. Returns the result of
        /// IsFileInUse when the exclusive open throws an IOException, and false when the open
        /// succeeds. Other exceptions propagate to the caller's catch.
        /// </summary>
        private bool? CheckInUse(string workingDir, string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return default;
            }

            var fullPath = _fileSystem.Path.Combine(workingDir, path);
            if (!_fileSystem.File.Exists(fullPath))
            {
                return default;
            }

            try
            {
                using (_fileSystem.FileStream.New(fullPath, FileMode.Open, FileAccess.Write, FileShare.None))
                {
                }
            }
            catch (IOException e)
            {
                ExceptionMethods.Trace(e, $"{nameof(TryFindFileInUseForDiff)}: unable to open file with write access");
                return e.IsFileInUse();
            }

            return false;
        }
    }
}
