/*
 * Wraps an SvnStatus for one working-copy item as a read-only IChange, keeping the status name as
 * its description and mapping it to the contract Status.
 */
using SharpSvn;

using UiPath.Studio.Plugin.Svn.Wrappers;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Svn
{
    public class SVNChange : IChange
    {
        public SVNChange(string path, string originalPath, SvnStatus status, bool locked = false)
        {
            LocalItemPath = path;
            OriginalItemPath = originalPath;
            Description = status.ToString();

            if (locked)
            {
                // A locked item keeps the plain status name, placed into the localized format
                // string rather than replaced.
                Description = string.Format(LocalizationResources.Resources.SvnLockedDescription, Description);
            }

            Status = status.ToSourceControlStatus();
        }

        public string Description { get; }

        public string LocalItemPath { get; }

        public string OriginalItemPath { get; }

        public Status Status { get; }
    }
}
