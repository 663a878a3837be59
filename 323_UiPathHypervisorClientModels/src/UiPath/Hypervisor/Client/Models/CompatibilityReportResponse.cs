/*
 * Holds four values that Newtonsoft.Json maps to and from JSON fields with the same names as the
 * properties, and any value not given stays null.
 */
namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// The result of a tenant migration compatibility check.
    /// </summary>
    public partial class CompatibilityReportResponse
    {
        /// <summary>
        /// Lets the serializer create an empty instance and then fill the properties one by one.
        /// </summary>
        public CompatibilityReportResponse() { }

        public CompatibilityReportResponse(string status = default(string), string compatibilityChecksum = default(string), bool? success = default(bool?), string reason = default(string))
        {
            Status = status;
            CompatibilityChecksum = compatibilityChecksum;
            Success = success;
            Reason = reason;
        }

        [JsonProperty(PropertyName = "Status")]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "CompatibilityChecksum")]
        public string CompatibilityChecksum { get; set; }

        /// <summary>
        /// A missing field stays null here, which is not the same as false.
        /// </summary>
        [JsonProperty(PropertyName = "Success")]
        public bool? Success { get; set; }

        [JsonProperty(PropertyName = "Reason")]
        public string Reason { get; set; }
    }
}
