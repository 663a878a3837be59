/*
 * Outward view of a stored qTest connection, filled from QtestConnectionEntity by the profile with
 * ProjectId as an int and field types as objects. The profile also maps it into
 * QtestConfiguration, moving Password into EncryptedPassword. Its ToString output omits the
 * credential fields.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace UiPath.TestManagementHub.Qtest.Connector.Payloads.DTOs;

public class QtestConnectionDto
{
    [JsonProperty]
    public Guid Id { get; set; }

    [JsonProperty]
    public string Token { get; set; }
    
    [JsonProperty]
    public Guid? TenantId { get; set; }

    [JsonProperty]
    public Guid TmProjectId { get; set; }

    /// <summary>
    /// An int here, while the commands carry ProjectId as a string.
    /// </summary>
    [JsonProperty]
    public int ProjectId { get; set; }

    [JsonProperty]
    public string ServerUrl { get; set; }

    [JsonProperty]
    public string Username { get; set; }

    [JsonProperty]
    public string Password { get; set; }

    [JsonProperty]
    public string AccessToken { get; set; }

    [JsonProperty]
    public QtestFieldTypeDto DefectType { get; set; }

    [JsonProperty]
    public IEnumerable<QtestFieldTypeDto> RequirementTypes { get; set; }

    public override string ToString()
    {
        // Token, Password and AccessToken are left out, so the string carries no credentials.
        var copy = (QtestConnectionDto)MemberwiseClone();
        // MemberwiseClone makes a shallow copy, so nulling these fields on the copy leaves the
        // original's credentials intact. DefectType and RequirementTypes stay shared with the
        // original but are only read by the serializer.
        copy.Token = copy.Password = copy.AccessToken = null;
        return JsonConvert.SerializeObject(copy);
    }
}
