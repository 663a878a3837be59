/*
 * Reverts selected changes to their HEAD state inside a git session. Every local and original path
 * is unstaged first. Renamed files that exist only at their new location are moved back, and
 * directories left without files are removed. The paths are then force-checked-out from the HEAD
 * commit's tree, and the result lists all of them as affected.
 */
namespace UiPath.Studio.Plugin.Git.Services.Core
{
    using System.Linq;
    using System.IO.Abstractions;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using LibGit2Sharp;

    using Interfaces.Core;

    using SourceControl.Contracts.Interfaces;

    using UiPath.Shared;

    public class UndoService : IUndoService
    {
        private readonly ICommandsWrapper _commands;
        private readonly IFileSystem _fileSystem;

        public UndoService(ICommandsWrapper commands, IFileSystem fileSystem)
        {
            _commands = commands;
            _fileSystem = fileSystem;
        }

        public async Task<IUndoResult> UndoAsync(IGitSession session, IChange[] changedItems)
        {
            return await session.ExecuteAsync(r => UndoInternal(r, changedItems));
        }

        private void DeleteEmptyDirectories(IEnumerable<string> srcDirs)
        {
            // Descending order puts deeper paths before their parents, for example "a\b\c" before
            // "a\b", so children are checked first.
            var sortedDirectories = srcDirs.OrderByDescending(p => p);

            foreach (var directory in sortedDirectories)
            {
                // A directory counts as empty only if no file exists anywhere below it; any empty
                // subfolders are removed along with it by the recursive delete.
                var hasAnyFile = _fileSystem.Directory.EnumerateFiles(directory, "*", System.IO.SearchOption.AllDirectories).Any();
                if (!hasAnyFile)
                {
                    try
                    {
                        // A failed delete is traced, and the loop moves on to the next directory.
                        _fileSystem.Directory.Delete(directory, recursive: true);
                    }
                    catch (System.Exception ex)
                    {
                        ExceptionMethods.Trace(ex, $"DeleteEmptyDirectories: {directory}");
                    }
                }
            }
        }

        private void MoveFileBackToOriginalPath(IChange change, HashSet<string> affectedDirectories)
        {
            try
            {
                var originalDirectory = _fileSystem.Path.GetDirectoryName(change.OriginalItemPath);
                var localItemDir = _fileSystem.Path.GetDirectoryName(change.LocalItemPath);
                // The directory the file is moved out of is recorded before the move, so it is
                // considered for cleanup even if the move then fails.
                affectedDirectories.Add(localItemDir);

                // Creates the original folder first, because File.Move fails when the target
                // directory does not exist.
                _fileSystem.Directory.CreateDirectory(originalDirectory);
                _fileSystem.File.Move(change.LocalItemPath, change.OriginalItemPath);
            }
            catch (System.Exception ex)
            {
                ExceptionMethods.Trace(ex, $"MoveFileBackToOriginalPath: {change.LocalItemPath} to {change.OriginalItemPath}");
            }
        }

        private IUndoResult UndoInternal(IRepository repository, IChange[] changedItems)
        {
            // Both sides of a rename are collected. Example: changes {a.xaml} and {b.xaml renamed
            // from a.xaml} give [a.xaml, b.xaml]; Union already removes the repeated a.xaml.
            var allPathsToCheckout = changedItems.Select(c => c.LocalItemPath).Union(changedItems.Where(c => !string.IsNullOrEmpty(c.OriginalItemPath)).Select(c => c.OriginalItemPath)).Distinct().ToList();
            // Each path is unstaged through the commands wrapper before any file is moved or
            // checked out.
            allPathsToCheckout.ForEach(path => _commands.Unstage(repository, path));

            // Renamed files are moved back before the checkout, which then overwrites them with
            // HEAD content.
            this.UndoRename(changedItems);

            // detached head doesn't matter
            var headCommit = repository.Head.Commits.First();
            // Force makes the checkout overwrite local modifications on the listed paths.
            repository.Checkout(headCommit.Tree, allPathsToCheckout, new CheckoutOptions { CheckoutModifiers = CheckoutModifiers.Force });

            var undoResult = new UndoResult();
            undoResult.AddAffectedItems(allPathsToCheckout);
            return undoResult;
        }

        private void UndoRename(IChange[] changedItems)
        {
            var affectedDirectories = new HashSet<string>();
            
            var movedItems = changedItems.Where(c => c.Status == Status.Renamed);
            foreach (var movedItem in movedItems)
            {
                var fileExistsLocally = _fileSystem.File.Exists(movedItem.LocalItemPath);
                var fileExistsOriginally = _fileSystem.File.Exists(movedItem.OriginalItemPath);
                // A file is moved back only when it is at the new path and missing at the old one,
                // so an existing original is never overwritten and a missing new file is skipped.
                var fileMovedInSource = fileExistsLocally && !fileExistsOriginally;
                if (fileMovedInSource)
                {
                    MoveFileBackToOriginalPath(movedItem, affectedDirectories);
                }
            }

            this.DeleteEmptyDirectories(affectedDirectories);
        }
    }
}
