/*
 * Base test set shape whose virtual properties let subclasses rebind the JSON names; here they use
 * PascalCase names.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.DTOs
{
    public class BaseTestSetDto
    {
        [JsonProperty("Id")]
        public virtual long Id { get; set; }
        [JsonProperty("Name")]
        public virtual string Name { get; set; }
        [JsonProperty("Description")]
        public virtual string Description { get; set; }
        [JsonProperty("SourceType")]
        public virtual TestSetSourceType SourceType { get; set; }
        /// <summary>
        /// Read from the JSON field OrganizationUnitId but exposed as FolderId.
        /// </summary>
        [JsonProperty("OrganizationUnitId")]
        public virtual long FolderId { get; set; }
    }
}
