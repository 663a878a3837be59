/*
 * Lists absolute working-directory paths of files that differ between two commits. When one commit
 * is null it lists every file in the other, and when both are null it lists nothing.
 */
using System.IO;
using System.IO.Abstractions;
using System.Linq;
using LibGit2Sharp;
using UiPath.Studio.Plugin.Git.Extensions;
using UiPath.Studio.Plugin.Git.Interfaces.Core;

namespace UiPath.Studio.Plugin.Git.Services.Core
{
    public class CompareCommitsService : ICompareCommitsService
    {
        private readonly IFileSystem _fileSystem;

        public CompareCommitsService(IFileSystem fileSystem)
        {
            _fileSystem = fileSystem;
        }

        public System.Collections.Generic.IEnumerable<string> EnumerateChangedFiles(IRepository repository, Commit firstCommit, Commit secondCommit)
        {
            if (firstCommit == null && secondCommit == null)
            {
                return Enumerable.Empty<string>();
            }

            System.Collections.Generic.IEnumerable<string> contentRelativeChangedPaths;
            if (firstCommit != null && secondCommit != null)
            {
                var changes = repository.Diff.Compare<TreeChanges>(firstCommit?.Tree, secondCommit?.Tree, new CompareOptions { IncludeUnmodified = false });
                // Old paths are added so a rename reports both its former and new location; Union
                // keeps each path once.
                contentRelativeChangedPaths = changes.Select(c => c.Path).Union(changes.Where(c => !string.IsNullOrEmpty(c.OldPath)).Select(c => c.OldPath));
            }
            else
            {
                // Diffing from no tree lists every file in the commit that is present, so a
                // missing side, such as an empty head, makes the whole tree count as changed.
                contentRelativeChangedPaths = repository.Diff.Compare<TreeChanges>(null, (firstCommit ?? secondCommit).Tree).Select(c => c.Path);
            }

            var workingDirectory = repository.GetWorkingDirectory();
            // Git paths use forward slashes; for example dir/a.xaml becomes dir\a.xaml on Windows
            // before being joined to the working directory.
            return contentRelativeChangedPaths.Select(relativePath => this._fileSystem.Path.Combine(workingDirectory, relativePath.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar)));
        }
    }
}
