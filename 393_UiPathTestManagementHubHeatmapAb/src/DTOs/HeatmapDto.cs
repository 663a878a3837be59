/*
 * Heatmap record as exchanged in JSON, with camelCase property names fixed by JsonProperty.
 * CreatedBy and UpdatedBy are nullable, so a record may carry no user. Unless the serializer
 * settings add a string enum converter, Newtonsoft writes DataSource and RangeType as numbers,
 * which ties stored data to the enum values.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Heatmap.Abstractions.Enums;

namespace UiPath.TestManagementHub.Heatmap.Abstractions.DTOs
{
    public  class HeatmapDto
    {
        [JsonProperty("id")]
        public Guid Id { get; set; }

        [JsonProperty("projectId")]
        public Guid ProjectId { get; set; }

        [JsonProperty("tenantId")]
        public Guid TenantId { get; set; }

        [JsonProperty("dataSource")]
        public DataSourceType DataSource { get; set; }

        [JsonProperty("attachmentId")]
        public Guid AttachmentId { get; set; }

        [JsonProperty("rangeType")]
        public DateRangeType RangeType { get; set; }

        [JsonProperty("created")]
        public DateTime Created { get; set; }

        [JsonProperty("createdBy")]
        public Guid? CreatedBy { get; set; }

        [JsonProperty("updated")]
        public DateTime Updated { get; set; }

        [JsonProperty("updatedBy")]
        public Guid? UpdatedBy { get; set; }

    }
}
