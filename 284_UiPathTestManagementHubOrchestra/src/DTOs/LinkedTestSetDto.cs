/*
 * Describes a test set linked between Orchestrator and a test-management project, a variant that
 * also carries its folder, and the camelCase request body for creating a link. LinkedTestSetDto
 * keeps the Orchestrator numeric id and optional key next to the test-management project and
 * test-set ids, plus soft-delete fields.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class LinkedTestSetDto
    {
        public Guid Id { get; set; }

        public long TestSetId { get; set; }

        public Guid? TestSetKey { get; set; }

        public Guid FolderId { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public bool? EnableCoverage { get; set; }

        public TestSetSourceType SourceType { get; set; }

        public Guid TmProjectId { get; set; }

        public Guid TmTestSetId { get; set; }

        public DateTime CreationTime { get; set; }

        public DateTime? LastModificationTime { get; set; }

        public bool IsDeleted { get; set; }

        public DateTime? DeletionTime { get; set; }

        /// <summary>
        /// Changed when the numeric ids differ, or when no key is stored and the incoming key is
        /// not Guid.Empty; a stored key is not compared.
        /// </summary>
        public bool HasChanged(OrchestratorTestSetDto testSetDto) =>
            TestSetId != testSetDto.Id || !TestSetKey.HasValue && testSetDto.Key != default;
    }

    public class LinkedTestSetWithFolderDto : LinkedTestSetDto
    {
        public FolderDto Folder { get; set; }
    }

    public class LinkTestSetRequest
    {
        [JsonProperty("projectId")]
        public Guid ProjectId { get; set; }

        [JsonProperty("folderId")]
        public long FolderId { get; set; }
    }
}
