/*
 * Secret record as sent out, with camelCase JSON names and a JSON ToString.
 */
using Newtonsoft.Json;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;

public class JiraConnectionSecretDto
{
    [JsonProperty("id")]
    public Guid Id { get; set; }

    [JsonProperty("secret")]
    public string Secret { get; set; }

    [JsonProperty("connectionId")]
    public Guid ConnectionId { get; set; }

    [JsonProperty("validTill")]
    public DateTime ValidTill { get; set; }

    [JsonProperty("tmUserId")]
    public Guid TMUserId { get; set; }

    /// <summary>
    /// Writes all five properties, Secret and TMUserId included, under the names given above.
    /// </summary>
    public override string ToString()
    {
        return JsonConvert.SerializeObject(this);
    }
}
