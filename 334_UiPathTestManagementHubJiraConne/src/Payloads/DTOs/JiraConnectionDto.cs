/*
 * Connection data returned to callers, with snake_case JSON names for URLs, project key, project
 * id and defect type.
 */
using Newtonsoft.Json;
using UiPath.TestManagementHub.Jira.Connector.Payloads.Enums;

namespace UiPath.TestManagementHub.Jira.Connector.Payloads.DTOs;

public class JiraConnectionDto
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty("server_url")]
    public string ServerUrl { get; set; }

    [JsonProperty("web_url")]
    public string WebUrl { get; set; }

    [JsonProperty]
    public string Username { get; set; }

    [JsonProperty]
    public string Password { get; set; }

    [JsonProperty("project_key")]
    public string ProjectKey { get; set; }

    [JsonProperty("tm_project_id")]
    public Guid TmProjectId { get; set; }

    [JsonProperty]
    public string Token { get; set; }

    [JsonProperty("defect_type")]
    public string DefectType { get; set; }

    /// <summary>
    /// No attribute, so Newtonsoft writes this and the next two properties under their C# names.
    /// </summary>
    public string CloudApiToken { get; set; }

    /// <summary>
    /// The profile derives IsLegacyEncryption from this when mapping to JiraConfiguration.
    /// </summary>
    public EncryptionType EncryptionType { get; set; }

    public string Type { get; set; }

    /// <summary>
    /// The JSON output leaves out Password, Token and CloudApiToken, so logging this string does
    /// not write them.
    /// </summary>
    public override string ToString()
    {
        // MemberwiseClone makes a shallow copy, so clearing the credentials on the copy leaves
        // this instance's values unchanged.
        var copy = (JiraConnectionDto)MemberwiseClone();
        // A chained assignment sets all three fields to null in one statement.
        copy.Password = copy.Token = copy.CloudApiToken = null;
        return JsonConvert.SerializeObject(copy);
    }
}
