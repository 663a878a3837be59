/*
 * Overrides the BaseTestSetDto properties only to rebind them to camelCase JSON names, and adds a
 * creation time.
 */
using Newtonsoft.Json;
using System;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class TestSetApiDto : BaseTestSetDto
    {
        [JsonProperty("id")]
        public override long Id { get; set; }
        [JsonProperty("name")]
        public override string Name { get; set; }
        [JsonProperty("description")]
        public override string Description { get; set; }
        [JsonProperty("sourceType")]
        public override TestSetSourceType SourceType { get; set; }
        /// <summary>
        /// Read from folderId here, whereas the base class reads it from OrganizationUnitId.
        /// </summary>
        [JsonProperty("folderId")]
        public override long FolderId { get; set; }
        [JsonProperty("creationTime")]
        public DateTime CreationTime { get; set; }
    }
}
