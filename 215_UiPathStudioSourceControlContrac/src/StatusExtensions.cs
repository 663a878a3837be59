namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    public static class StatusExtensions
    {
        /// <summary>
        /// The text that tells the user what happened to an item with this status.
        /// </summary>
        public static string GetChangeDescription(this Status status)
        {
            switch (status)
            {
                case Status.Added: return "Added";
                case Status.Edited: return "Modified";
                case Status.Changed: return "Modified";
                case Status.Modified: return "Modified";
                case Status.Deleted: return "Deleted";
                case Status.Renamed: return "Renamed";
                case Status.MovedAndChanged: return "Moved and modified";
                case Status.Conflicted: return "Conflicted";
                case Status.Unversioned: return "Unversioned";
                case Status.NotControlled: return "Not under version control";
                case Status.Untracked: return "Untracked";
                case Status.Ignored: return "Ignored";
                case Status.CheckedOut: return "Checked out";
                case Status.LocalEdited: return "Checked out and modified";
                case Status.LocalLock: return "Locked";
                case Status.UnmodifiedLocked: return "Locked";
                default: return "Unchanged";
            }
        }

        /// <summary>
        /// True for a status that is a change of the item's content or place (what a commit or
        /// check-in takes), new untracked items among them.
        /// </summary>
        public static bool IsEdit(Status status)
        {
            switch (status)
            {
                case Status.Added:
                case Status.Edited:
                case Status.Modified:
                case Status.Changed:
                case Status.Deleted:
                case Status.Renamed:
                case Status.MovedAndChanged:
                case Status.Conflicted:
                case Status.LocalEdited:
                case Status.Untracked:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// True when the item is under version control: it has a status, and it is not ignored,
        /// untracked or outside the repository.
        /// </summary>
        public static bool IsIncluded(this Status? status)
        {
            switch (status)
            {
                case null:
                case Status.Not_Included:
                case Status.Ignored:
                case Status.Unversioned:
                case Status.NotControlled:
                case Status.Untracked:
                case Status.Undefined:
                case Status.None:
                    return false;
                default:
                    return true;
            }
        }
    }
}
