/*
 * Stores a folder's numeric id and optional key, and reports whether either differs from a fresher
 * OrchestratorFolderDto or FolderKeysDto.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Orchestrator.Api.DTOs;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class FolderDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("folderId")]
        public long FolderId { get; set; }

        [JsonProperty("folderKey")]
        public Guid? FolderKey { get; set; }

        /// <summary>
        /// Changed when the ids differ, or when no key is stored yet and the incoming key is not
        /// Guid.Empty; a stored key is never compared, so key A against key B with equal ids gives
        /// false.
        /// </summary>
        public bool HasChanged(OrchestratorFolderDto folder) =>
            FolderId != folder.Id ||
            !FolderKey.HasValue && folder.Key != default;

        /// <summary>
        /// Same rule, with a null incoming key counting as nothing to fill in.
        /// </summary>
        public bool HasChanged(FolderKeysDto folderKeys) =>
            FolderId != folderKeys.FolderId ||
            !FolderKey.HasValue && folderKeys.FolderKey.HasValue;
    }
}
