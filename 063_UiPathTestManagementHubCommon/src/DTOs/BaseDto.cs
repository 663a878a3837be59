/*
 * Shared JSON shape for records with an id, name, description, and creation and update times and
 * users, read and written through Newtonsoft.Json.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Common.DTOs
{
    public class BaseDto
    {
        [JsonProperty]
        public Guid Id { get; set; }

        [JsonProperty]
        public string? Name { get; set; }

        [JsonProperty]
        public string? Description { get; set; }

        [JsonProperty]
        public DateTime Created { get; set; }

        /// <summary>
        /// CreatedBy and UpdatedBy are virtual so derived DTOs can override them; their JSON names
        /// are set explicitly in lower camel case.
        /// </summary>
        [JsonProperty("createdBy")]
        public virtual Guid? CreatedBy { get; set; }

        [JsonProperty]
        public DateTime Updated { get; set; }

        [JsonProperty("updatedBy")]
        public virtual Guid? UpdatedBy { get; set; }
    }
}
