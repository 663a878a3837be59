/*
 * Carries the fields needed to create an SAP connection as one command: target system details,
 * credentials and polling settings, on top of whatever the project-aware base command supplies.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Connectors.ConnectorContract.Commands;

namespace UiPath.TestManagementHub.Sap.Connector.Payloads.Commands;

public class CreateSapConnection : BaseProjectAwareCommand
{

    /// <summary>
    /// No name is given, so each property serializes under its own C# name, which makes this key
    /// "Id".
    /// </summary>
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string DataSource { get; set; }

    [JsonProperty]
    public string IPAddress { get; set; }

    [JsonProperty]
    public string SystemName { get; set; }

    [JsonProperty]
    public string SystemNumber { get; set; }

    [JsonProperty]
    public string Client { get; set; }

    [JsonProperty]
    public string Username { get; set; }

    [JsonProperty]
    public string Password { get; set; }

    [JsonProperty]
    public int PollingInterval { get; set; }

    [JsonProperty]
    public string TimeUnit { get; set; }
}
