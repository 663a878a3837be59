/*
 * Models only the password, client-secret, connection-string and key fields of the app-settings
 * file. Its JSON keys match those in AppSettings, so the same file maps onto both types. Each
 * section starts as a new instance and is written only when its IsEmptyOrDefault is false.
 * Serializing an instance with nothing set therefore yields an empty object.
 */
using Newtonsoft.Json;
using UiPath.TestManager.Provisioner.Cli.DTOs.Interfaces;
using System.ComponentModel;

namespace UiPath.TestManager.Provisioner.Cli.DTOs;

public class AppSettingsProtected : IAppSettings
{
    [JsonProperty("UiPath.TestManagementHub.IdentityServer")]
    public AppSettingsIdentityServerProtected IdentityServer { get; set; } = new();

    [JsonProperty("Orchestrator")]
    public AppSettingsOrchestratorProtected Orchestrator { get; set; } = new();

    [JsonProperty("Database")]
    public DatabaseProtected Database { get; set; } = new();

    [JsonProperty("Security")]
    public SecurityProtected Security { get; set; } = new();
    
    public bool ShouldSerializeIdentityServer() => IdentityServer != null && !IdentityServer.IsEmptyOrDefault();
    public bool ShouldSerializeOrchestrator() => Orchestrator != null && !Orchestrator.IsEmptyOrDefault();
    public bool ShouldSerializeDatabase() => Database != null && !Database.IsEmptyOrDefault();
    public bool ShouldSerializeSecurity() => Security != null && !Security.IsEmptyOrDefault();
}

public class AppSettingsIdentityServerProtected
{
    public string IdentityServerClientSecret { get; set; }
    public bool IsEmptyOrDefault() => string.IsNullOrEmpty(IdentityServerClientSecret);
}

public class AppSettingsOrchestratorProtected
{
    public string Password { get; set; }

    /// <summary>
    /// Left out when null or equal to "", the value given by DefaultValue. Password has no such
    /// attribute, so it is written as null when only ClientSecret keeps the section.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore, DefaultValueHandling = DefaultValueHandling.Ignore)]
    [DefaultValue("")]
    public string ClientSecret { get; set; }
    public bool IsEmptyOrDefault() => string.IsNullOrEmpty(Password) && string.IsNullOrEmpty(ClientSecret);
}

public class DatabaseProtected
{
    [JsonProperty("ConnectionStrings")]
    public ConnectionStringsProtected ConnectionStrings { get; set; } = new();
    /// <summary>
    /// A null ConnectionStrings counts as empty, so the section is skipped rather than written with
    /// a null member.
    /// </summary>
    public bool IsEmptyOrDefault() => ConnectionStrings == null || ConnectionStrings.IsEmptyOrDefault();
}

public class ConnectionStringsProtected
{
    [JsonProperty("testmanagementhub")]
    public string TestManagementHub { get; set; }
    public bool IsEmptyOrDefault() => string.IsNullOrEmpty(TestManagementHub);
}

public class SecurityProtected
{
    [JsonProperty("DataEncryptionKey")]
    public string DataEncryptionKey { get; set; }
    public bool IsEmptyOrDefault() => string.IsNullOrEmpty(DataEncryptionKey);
}
