/*
 * Command message describing a test set to link. Newtonsoft.Json serializes it under the camelCase
 * names given in each JsonProperty attribute.
 */
using Newtonsoft.Json;
using System;
using Task = System.Threading.Tasks.Task;
using UiPath.TestManagementHub.Orchestrator.Abstractions.Enums;
using Newtonsoft.Json.Converters;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Orchestrator.Abstractions.Commands
{
    public class CreateLinkedTestSet : CommandBase
    {
        [JsonProperty("testSetId")]
        public long TestSetId { get; set; }

        /// <summary>
        /// Nullable, so a JSON null or an absent field leaves it null, while TestSetId stays a
        /// plain long.
        /// </summary>
        [JsonProperty("testSetKey")]
        public Guid? TestSetKey { get; set; }

        /// <summary>
        /// Unlike TestSetId, the folder is identified here by a Guid rather than a numeric id.
        /// </summary>
        [JsonProperty("folderId")]
        public Guid FolderId { get; set; }

        [JsonProperty("name")]
        public string Name { get; set; }

        [JsonProperty("description")]
        public string Description { get; set; }

        [JsonProperty("sourceType")]
        public TestSetSourceType SourceType { get; set; }

        [JsonProperty("tmProjectId")]
        public Guid TmProjectId { get; set; }

        [JsonProperty("creationTime")]
        public DateTime CreationTime { get; set; }

        [JsonProperty("enableCoverage")]
        public bool EnableCoverage { get; set; }

        /// <summary>
        /// Null when no modification time is carried; CreationTime is not nullable and is
        /// DateTime.MinValue if absent from the JSON.
        /// </summary>
        [JsonProperty("lastModificationTime")]
        public DateTime? LastModificationTime { get; set; }
    }
}
