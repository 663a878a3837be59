/*
 * Command that stores a secret for a connection with an expiry and an optional user id. The
 * profile maps it to JiraConnectionSecretEntity by name.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Common.Messaging;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.Commands;

public class CreateOrUpdateJiraConnectionSecret : CommandBase
{
    [JsonProperty]
    public string Secret { get; set; }

    [JsonProperty]
    public Guid ConnectionId { get; set; }

    [JsonProperty]
    public DateTime ValidTill { get; set; }

    /// <summary>
    /// Nullable here, while JiraConnectionSecretDto holds a non-nullable Guid.
    /// </summary>
    [JsonProperty]
    public Guid? TMUserId { get; set; }
}
