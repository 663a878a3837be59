namespace UiPath.Hypervisor.Client.Models
{
    using Newtonsoft.Json;

    /// <summary>
    /// The result of a tenant migration data move or maintenance mode change.
    /// </summary>
    public partial class DataMoveResponse
    {
        public DataMoveResponse() { }

        public DataMoveResponse(string status = default(string), string dataVerificationCheckSum = default(string), bool? success = default(bool?), string reason = default(string))
        {
            Status = status;
            DataVerificationCheckSum = dataVerificationCheckSum;
            Success = success;
            Reason = reason;
        }

        [JsonProperty(PropertyName = "Status")]
        public string Status { get; set; }

        [JsonProperty(PropertyName = "DataVerificationCheckSum")]
        public string DataVerificationCheckSum { get; set; }

        [JsonProperty(PropertyName = "Success")]
        public bool? Success { get; set; }

        [JsonProperty(PropertyName = "Reason")]
        public string Reason { get; set; }
    }
}
