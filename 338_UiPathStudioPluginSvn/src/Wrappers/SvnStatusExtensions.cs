using SharpSvn;
using UiPath.Studio.SourceControl.Contracts.Interfaces;

namespace UiPath.Studio.Plugin.Svn.Wrappers
{
    public static class SvnStatusExtensions
    {
        /// <summary>
        /// The source control status of an item from its Subversion state.
        /// </summary>
        public static Status ToSourceControlStatus(this SvnStatus status)
        {
            switch (status)
            {
                case SvnStatus.NotVersioned:
                    return Status.Not_Included;
                case SvnStatus.Ignored:
                    return Status.Ignored;
                case SvnStatus.Added:
                    return Status.Added;
                case SvnStatus.Modified:
                case SvnStatus.Replaced:
                    return Status.Edited;
                case SvnStatus.Deleted:
                case SvnStatus.Missing:
                    return Status.Deleted;
                case SvnStatus.Conflicted:
                    return Status.Conflicted;
                default:
                    return Status.Unmodified;
            }
        }
    }
}
