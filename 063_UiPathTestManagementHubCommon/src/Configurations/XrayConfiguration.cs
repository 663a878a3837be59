/*
 * Xray settings; the URL key must be present in JSON, yet a blank value still counts as empty.
 */
namespace UiPath.TestManagementHub.Common.Configurations;

using Newtonsoft.Json;

public class XrayConfiguration
{
    [JsonProperty("CloudServerUrl", Required = Required.Always)]
    public string CloudServerUrl { get; set; }

    public bool IsEmptyOrDefault() => string.IsNullOrWhiteSpace(this.CloudServerUrl);
}
