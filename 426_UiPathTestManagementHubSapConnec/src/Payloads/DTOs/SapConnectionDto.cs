/*
 * Represents a stored SAP connection as JSON, with most of the fields found in the
 * tmsap.Connections table, including the polling timestamp, project and tenant ids and the heatmap
 * ratios. Its ToString gives a JSON form of the record without the password, for wherever the
 * object is turned into text.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Sap.Connector.Payloads.DTOs;

public class SapConnectionDto
{

    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty("data_source")]
    public string DataSource { get; set; }

    [JsonProperty("ip_address")]
    public string IPAddress { get; set; }

    [JsonProperty("system_name")]
    public string SystemName { get; set; }

    [JsonProperty("system_number")]
    public string SystemNumber { get; set; }

    [JsonProperty("client")]
    public string Client { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }

    [JsonProperty("password")]
    public string Password { get; set; }

    [JsonProperty("polling_interval")]
    public int PollingInterval { get; set; }

    [JsonProperty("time_unit")]
    public string TimeUnit { get; set; }

    [JsonProperty("FileName")]
    public string FileName { get; set; }

    [JsonProperty("AttachmentId")]
    public Guid AttachmentId { get; set; }

    /// <summary>
    /// Nullable, matching the nullable LastRequirementsPolling column.
    /// </summary>
    [JsonProperty("last_requirements_polling")]
    public DateTime? LastRequirementsPolling { get; set; }

    [JsonProperty]
    public Guid TmProjectId { get; set; }

    [JsonProperty]
    public Guid? TenantId { get; set; }

    [JsonProperty("userRatio")]
    public int? UserRatio { get; set; }

    [JsonProperty("executionRatio")]
    public int? ExecutionRatio { get; set; }

    [JsonProperty("timeRatio")]
    public int? TimeRatio { get; set; }

    [JsonProperty("objectRatio")]
    public int? ObjectRatio { get; set; }

    [JsonProperty("intensityRatio")]
    public int? IntensityRatio { get; set; }

    /// <summary>
    /// The output leaves out Password.
    /// </summary>
    public override string ToString()
    {
        // MemberwiseClone makes a shallow copy, so clearing Password on the copy leaves this
        // instance's Password unchanged while every other field serializes as it is.
        var copy = (SapConnectionDto)MemberwiseClone();
        copy.Password = null;
        // Keys follow the JSON names above, so they mix snake_case, camelCase and plain property
        // names such as TmProjectId.
        return JsonConvert.SerializeObject(copy);
    }

}
