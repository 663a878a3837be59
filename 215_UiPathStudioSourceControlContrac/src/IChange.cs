namespace UiPath.Studio.SourceControl.Contracts.Interfaces
{
    /// <summary>
    /// One changed item; OriginalItemPath may be empty, in which case ResolveOriginalPath uses
    /// LocalItemPath.
    /// </summary>
    public interface IChange
    {
        string Description { get; }

        string LocalItemPath { get; }

        string OriginalItemPath { get; }

        Status Status { get; }
    }

    /// <summary>
    /// The status of an item in the source control provider
    /// </summary>
    public enum Status
    {
        /// <summary>
        /// The values are set explicitly, so renumbering them changes the meaning of any stored or
        /// compared integer values.
        /// </summary>
        Not_Included = 0,
        Ignored = 1,
        Unmodified = 2,
        UnmodifiedLocked = 3,
        Added = 4,
        Edited = 5,
        Deleted = 6,
        Renamed = 7,
        Conflicted = 8,
        Unversioned = 9,
        NotControlled = 10,
        CheckedOut = 11,
        LocalEdited = 12,
        LocalLock = 13,
        ControlledHidden = 14,
        Changed = 15,
        MovedAndChanged = 16,
        Unchanged = 17,
        NoChange = 18,
        Untracked = 19,
        Undefined = 20,
        None = 21,
        Modified = 22,
        ChangesStaged = 23,
        Normal = 24,
        Failed = 25,
        Shelved = 26,
        Removed = 27,
        /// <summary>Not checked out: held read-only until an edit begins (the object browser's name for a local lock).</summary>
        Unlocked = LocalLock,
    }

    /// <summary>
    /// Operation performed on the items
    /// </summary>
    public enum OperationType
    {
        Add = 0,
        Remove = 1,
        Move = 2,
        Commit = 3,
        Undo = 4,
        Get = 5,
        Lock = 6,
        Unlock = 7,
        ContentModified = 8,
        Checkout = 9,
        PostCheckout = 10,
        /// <summary>The branch's commits were replayed onto another branch.</summary>
        Rebase = 11,
        /// <summary>Another branch was checked out in place.</summary>
        Switch = 12,
        /// <summary>Local changes were reverted (the object browser's name for an undo).</summary>
        Revert = Undo,
        /// <summary>The changes view was refreshed from the provider.</summary>
        RefreshingView = 13,
        /// <summary>Items got pending (not yet committed) changes.</summary>
        Pending = 14
    }
}
