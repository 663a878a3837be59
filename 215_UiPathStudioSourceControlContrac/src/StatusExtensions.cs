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
    }
}
