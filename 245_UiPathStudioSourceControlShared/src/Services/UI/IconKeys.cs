/*
 * Holds string resource keys for source control icons, split into a general set and a lock-state
 * set. They are const fields, so C# compiles their values into calling assemblies, and changing a
 * value requires those callers to be rebuilt before they see it.
 */
namespace UiPath.Studio.SourceControl.Shared.Services.UI
{
    public static class IconKeys
    {
        public const string AddedIconKey = "VCS_AddedIcon";
        public const string AddItemIcon = "AddItemIcon";
        public const string CheckInIcon = "CheckInIcon";
        public const string DeletedIconKey = "ItemDeletedIcon";
        /// <summary>
        /// ChangeEdited and ChangeAdded use Item-prefixed keys, which differ from the VCS_ keys
        /// held by EditedIconKey and AddedIconKey.
        /// </summary>
        public const string ChangeEdited = "ItemEditedIcon";
        public const string ChangeAdded = "ItemAddedIcon";
        public const string GetLatestChangesIcon = "GetLatestChangesIcon";
        public const string PushChangesIcon = "PushChangesIcon";
        public const string ManageBranchesIcon = "ManageBranchesIcon";
        public const string RenamedIconKey = "VCS_RenamedIcon";
        public const string ShowChangesIconKey = "ShowChangesIcon";
        public const string ShowHistoryIconKey = "ShowHistoryIcon";
        public const string UndoIcon = "UndoIcon";
        public const string UnmodifiedIconKey = "VCS_UnmodifiedIcon";
        public const string EditedIconKey = "VCS_EditedIcon";
    }

    public static class LockIconKeys
    {
        public const string EditedIconKey = "VCS_CheckedOutAndEditedIcon";
        public const string UnmodifiedKey = "VCS_LockedIcon";
        public const string UnmodifiedLockedKey = "VCS_CheckedOutIcon";
        /// <summary>
        /// Holds the same value as UnmodifiedKey, so both keys resolve to one icon.
        /// </summary>
        public const string IncludedIconKey = "VCS_LockedIcon";
    }
}
