using System;
using System.Linq;
using UiPath.Project;
using UiPath.Studio.SourceControl.Contracts.Interfaces;
using UiPath.Studio.SourceControl.Shared.Interfaces.UI;

namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    /// <summary>
    /// Check-in arguments for the files given (as on the command line): the changes of those files
    /// (all the changes when no files are given), and the message of the command's arguments.
    /// </summary>
    public class FileListCheckInArgsFactory : IFileListCheckInArgsFactory
    {
        /// <summary>Full paths; null for all the changes.</summary>
        public string[] Files { get; set; }

        /// <exception cref="NoChangesException">None of the files has a change and the arguments ask to be told.</exception>
        public ICheckInArgs Create(IChange[] allChanges, ICheckInCommandArgs args = null)
        {
            var selected = (allChanges ?? new IChange[0])
                .Where(change => Files == null || Files.Any(file => file.IsPathEqual(change.LocalItemPath)))
                .ToArray();
            if (selected.Length == 0)
            {
                if (args != null && args.ThrowOnNoChanges)
                {
                    throw new NoChangesException();
                }

                return null;
            }

            return new CheckInArgs { SelectedChanges = selected, CommitMessage = args?.CommitMessage };
        }
    }
}
