/*
 * Command recording an external defect's key and link against an internal defect id, with each
 * property marked for JSON.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.TestManagement.Abstractions.Commands;

public class CreateConnectorDefect : CommandBase
{
    [JsonProperty]
    public string ExternalKey { get; set; }

    [JsonProperty]
    public string ExternalLink { get; set; }

    [JsonProperty]
    public Guid DefectId { get; set; }
}
