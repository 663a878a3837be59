/*
 * Defines the SAP configuration message in two layers. SapConfigurationBase holds the connection
 * id, target system, credentials, uploaded file reference and five optional heatmap ratios.
 * SapConfiguration adds the data source and polling settings, and both serialize through the JSON
 * names set on each property.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Sap.Connector.Payloads.Commands;

public class SapConfiguration : SapConfigurationBase
{
    [JsonProperty("dataSource")]
    public string DataSource { get; set; }

    [JsonProperty("pollingInterval")]
    public int PollingInterval { get; set; }

    [JsonProperty("timeUnit")]
    public string TimeUnit { get; set; }
}

/// <summary>
/// Connection fields serialize with camelCase keys, while FileName, AttachmentId and the ratio
/// fields keep PascalCase keys. Anything reading or writing this JSON must use those exact names.
/// </summary>
public class SapConfigurationBase : CommandBase
{
    [JsonProperty("connectionId")]
    public Guid ConnectionId { get; set; }

    [JsonProperty("ipAddress")]
    public string IPAddress { get; set; }

    [JsonProperty("systemName")]
    public string SystemName { get; set; }

    [JsonProperty("systemNumber")]
    public string SystemNumber { get; set; }

    [JsonProperty("client")]
    public string Client { get; set; }

    [JsonProperty("username")]
    public string Username { get; set; }

    [JsonProperty("password")]
    public string Password { get; set; }

    [JsonProperty("FileName")]
    public string FileName { get; set; }

    [JsonProperty("AttachmentId")]
    public Guid AttachmentId { get; set; }

    /// <summary>
    /// Nullable, so a message can carry no ratio at all; null stays null instead of becoming zero.
    /// </summary>
    [JsonProperty("UserRatio")]
    public int? UserRatio { get; set; }

    [JsonProperty("ExecutionRatio")]
    public int? ExecutionRatio { get; set; }

    [JsonProperty("TimeRatio")]
    public int? TimeRatio { get; set; }

    [JsonProperty("ObjectRatio")]
    public int? ObjectRatio { get; set; }

    [JsonProperty("IntensityRatio")]
    public int? IntensityRatio { get; set; }
}
