/*
 * Immutable pair of a folder's numeric id and optional key, compared by value.
 */
namespace UiPath.TestManagementHub.Orchestrator.Api.DTOs
{
    public sealed class FolderKeysDto
    {
        public FolderKeysDto(long folderId, Guid? folderKey = null)
        {
            FolderId = folderId;
            FolderKey = folderKey;
        }

        public long FolderId { get; }
        public Guid? FolderKey { get; }

        /// <summary>
        /// Equal only when the ids match and the keys are equal, with two null keys counting as
        /// equal; GetHashCode combines the same two fields so hashed collections agree with Equals.
        /// </summary>
        public override bool Equals(object obj)
            => obj is FolderKeysDto other &&
               FolderId == other.FolderId &&
               FolderKey.Equals(other.FolderKey);

        public override int GetHashCode()
            => HashCode.Combine(FolderId, FolderKey);
    }
}
