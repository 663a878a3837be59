/*
 * Maps one Redmine issue; the first three properties match JSON keys by property name, while the
 * snake_case dates need explicit names.
 */
using System;

using Newtonsoft.Json;

namespace UiPath.TestManagementHub.RedmineApi.Serialization.Get;

public class RedmineIssue
{
    [JsonProperty]
    public int Id { get; set; }

    [JsonProperty]
    public string Subject { get; set; }

    [JsonProperty]
    public string Description { get; set; }

    [JsonProperty("created_on")]
    public DateTime CreatedOn { get; set; }

    /// <summary>
    /// Nullable, so a JSON null deserializes instead of throwing.
    /// </summary>
    [JsonProperty("updated_on")]
    public DateTime? UpdatedOn { get; set; }
}
