namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// The request of a tenant migration compatibility check, for the source or the destination.
    /// </summary>
    public partial class CompatibilityReportRequest
    {
        public CompatibilityReportRequest() { }

        public CompatibilityReportRequest(string callBackUrl = default(string), string migrationCorrelationId = default(string))
        {
            CallBackUrl = callBackUrl;
            MigrationCorrelationId = migrationCorrelationId;
        }

        [JsonProperty(PropertyName = "CallBackUrl")]
        public string CallBackUrl { get; set; }

        [JsonProperty(PropertyName = "MigrationCorrelationId")]
        public string MigrationCorrelationId { get; set; }
    }
}
