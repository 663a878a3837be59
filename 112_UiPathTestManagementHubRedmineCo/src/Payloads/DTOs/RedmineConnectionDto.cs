/*
 * Holds a stored Redmine connection: server URL and credentials, the Redmine project id and
 * identifier, the test management project and tenant, the chosen trackers, the polling interval
 * and the time of the last requirements poll. Several properties use snake_case JSON keys, and the
 * rest use their plain property names.
 */
namespace UiPath.TestManagementHub.Redmine.Connector.Payloads.DTOs;

using System;
using System.Collections.Generic;

using Newtonsoft.Json;

public class RedmineConnectionDto
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty("server_url")]
    public string ServerUrl { get; set; }

    [JsonProperty]
    public string Username { get; set; }

    [JsonProperty]
    public string Password { get; set; }

    [JsonProperty("project_identifier ")]
    public string ProjectIdentifier { get; set; }

    [JsonProperty("project_id")]
    public int ProjectId { get; set; }

    [JsonProperty("tm_project_id")]
    public Guid TmProjectId { get; set; }

    [JsonProperty]
    public string Token { get; set; }

    [JsonProperty("defect_type")]
    public RedmineTrackerDto DefectType { get; set; }

    [JsonProperty("requiremnet_type")]
    public IEnumerable<RedmineTrackerDto> RequirementType { get; set; }

    [JsonProperty("polling_interval")]
    public int PollingInterval { get; set; }

    [JsonProperty("last_requirements_polling")]
    public DateTime? LastRequirementsPolling { get; set; }

    [JsonProperty("tenant_id")]
    public Guid? TenantId { get; set; }

    /// <summary>
    /// The connection's name in the test management app; the Redmine schema keeps none.
    /// </summary>
    [JsonProperty("name")]
    public string Name { get; set; }

    /// <summary>
    /// The output leaves out Password and Token.
    /// </summary>
    public override string ToString()
    {
        // MemberwiseClone makes a shallow copy, so clearing the secrets on the copy leaves this
        // instance unchanged. The tracker objects stay shared with the original, but nothing here
        // modifies them.
        var copy = (RedmineConnectionDto)MemberwiseClone();
        copy.Password = copy.Token = null;
        // Null Password and Token are still written as null entries, because the default
        // serializer settings do not skip null values.
        return JsonConvert.SerializeObject(copy);
    }
}
